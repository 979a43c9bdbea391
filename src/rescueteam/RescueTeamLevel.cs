/*
 * Runs one rescue-team level: it resets per-level speed values, drives the start sequence and
 * wires gameplay events to sounds, boosters, helicopter flight, lifts, crafting and collectible
 * checks. onLoaded is the hub. It resets the static coefficients, runs the foreword, then, when
 * the level has no foreword comics, opens a fogged start dialog whose end shows the level start
 * window. Hiding that window calls showStartLevelText, and the first unpaused GameplayPauseEvent
 * after that sets myStartGameplay and fires "gameplay:started". Most listeners are paired with a
 * destroy handler that removes them. Many fields are static, so their values and objects outlive
 * one level instance and are reused by the next.
 */
using System;
using System.Collections.Generic;
using ni.ai.b3;
using ni.animation;
using ni.animation.mesh;
using ni.events;
using ni.game.achievements;
using ni.game.based;
using ni.game.based.text;
using ni.game.briefings;
using ni.game.gameresources;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.spots;
using ni.game.tutorial;
using ni.game.units;
using ni.manuscript;
using ni.manuscript.expressions;
using ni.manuscript.expressions.functions;
using ni.serialization;
using ni.ui;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using Spine.Unity;
using rescueteam.logic;
using rescueteam.ui;
using UnityEngine;
using ni.game.based.ui;
using App;
using Audio;
using Collections;
using Editor;
using EditorEvents;
using EditorEvents2;
using Tweening;
using Entity = App.Entity;

namespace rescueteam
{
    /// <summary>
    /// Level object whose static fields (bird holders, start window, click-to-continue text,
    /// special selector, speed coefficients) are shared by every instance. Instance fields hold
    /// per-level listeners, jobs and booster bookkeeping. Lazily created static objects are built
    /// on first use and only hidden or deactivated on destroy, so later levels reuse them.
    /// </summary>
    public class RescueTeamLevel : EELevelObject
    {
        /// <summary>
        /// Kept sorted in ascending timeToEnable by the insertion loop in onLoaded, which fills it
        /// from start variables whose names contain "booster.". A booster's position plus one is
        /// its button index, as returned by getBoosterButtonIndex and used to index
        /// myBoosterEndJobs.
        /// </summary>
        private readonly List<BoosterTimePair> myBoosterNamesAndTimes = new List<BoosterTimePair>();
        /// <summary>
        /// Indexed by booster button index, which starts at 1. That is why the array has
        /// BoostersCount() + 1 slots, and slot 0, the "no button" value, is never written. A slot
        /// holds the pending job that ends a timed booster, and it is null when no such job is
        /// pending.
        /// </summary>
        private readonly ScheduledJob[] myBoosterEndJobs = new ScheduledJob[GameConfig.BoostersCount() + 1];

        private readonly Dictionary<Str, IListenerHolder> myBoosterClickListeners =
            new Dictionary<Str, IListenerHolder>();

        private readonly Dictionary<Str, ScheduledJob> myBoosterClickJobs = new Dictionary<Str, ScheduledJob>();
        /// <summary>
        /// Set in onEntityLoaded to the entity whose NameComponent type is "herobase". This only
        /// happens outside editor mode.
        /// </summary>
        public Entity myWorkerBase;

        /// <summary>
        /// Level string keys whose values getLevelString scales by GameConfig.ShopItem4Coeff once
        /// shop item 4 is purchased. Any key not in this list is returned unchanged.
        /// </summary>
        private static List<Str> fireNames =
            new List<Str>
            {
                Str.create("fire1_1Time"),
                Str.create("fire1_2Time"),
                Str.create("fire1_3Time"),
                Str.create("fire1_4Time"),
                Str.create("fire1_5Time"),
                Str.create("fire1_6Time"),
                Str.create("fire1_7Time"),
                Str.create("fire1_8Time"),
                Str.create("fire1_9Time"),
                Str.create("fire1_10Time"),
                Str.create("fire2_1Time"),
                Str.create("fire2_2Time"),
                Str.create("fire2_3Time"),
                Str.create("fire2_4Time"),
                Str.create("fire2_5Time"),
                Str.create("fire2_6Time"),
                Str.create("fire2_7Time"),
                Str.create("fire2_8Time"),
                Str.create("fire2_9Time"),
                Str.create("fire2_10Time"),
                Str.create("fire3_1Time"),
                Str.create("fire3_2Time"),
                Str.create("fire3_3Time"),
                Str.create("fire3_4Time"),
                Str.create("fire3_5Time"),
                Str.create("fire3_6Time"),
                Str.create("fire3_7Time"),
                Str.create("fire3_8Time"),
                Str.create("fire3_9Time"),
                Str.create("fire3_10Time"),
            };

        private static int randomIndex;

        /// <summary>
        /// Start window texts. serialize writes them only when non-empty. On load, an empty title
        /// or description is replaced by a "%...N%" placeholder that carries the level number,
        /// while the icon keeps an empty default.
        /// </summary>
        private string myLevelWindowTitle;
        private string myLevelWindowDescription;
        private string myLevelWindowIcon;
        /// <summary>
        /// Created on the first non-editor onLoaded and then reused. Every later load calls
        /// activate again, and the destroy handler deactivates all three holders.
        /// </summary>
        private static BirdsHolder myGullHolder;
        private static BirdsHolder myEagleHolder;
        private static BirdsHolder myBird3Holder;

        private static readonly Str str_DataWindows_LevelStartWindow = Str.create("Data/Windows/LevelStartWindow");
        private static readonly Str str_effectsphere1rotate = Str.create("effectsphere1rotate");

        /// <summary>
        /// Static task counters used by the TriggerEvent listener to spot a rise in completed
        /// tasks. Because they are static, their values carry over from one level instance to the
        /// next.
        /// </summary>
        private static uint previousCountCompletedTasks = 0;
        private static uint currentCountCompletedTasks = 0;

        private static ITweener myLevelStartWindowTween;
        /// <summary>
        /// Registered once in showStartLevelText and cleared in the destroy handler. Its presence
        /// is what isGameplayPauseEventListenerInitialized reports.
        /// </summary>
        private static IListenerHolder myGameplayPauseEventListenerHolder;
        private static TextObjectTMP myStartLevelText;
        private static ITweener myStartLevelTextTween;
        /// <summary>
        /// Backs isReadyToStart and setReadyToStart. showStartLevelText sets it to false while the
        /// click-to-continue text is shown, and its GameplayPauseEvent listener sets it to true on
        /// the first event that arrives while gameplay is not paused.
        /// </summary>
        private static bool myStartGameplay = false;
        /// <summary>
        /// System fog shown while the level start window is open. addFog creates it and removeFog
        /// destroys it when the window hides.
        /// </summary>
        private static BaseObject fogScreen = null;
        public static LevelStartWindow myLevelStartWindow;
        /// <summary>
        /// Static effect object built once in addSpecialSelector. removeSpecialSelector hides it
        /// and reuses it rather than destroying it.
        /// </summary>
        private static MeshAnimator mySpecialSelector;
        private ITweener mySpecialSelectorTween;
        /// <summary>
        /// Pending job that opens the start dialog 1200 ms after load. It is paused and resumed
        /// around the pause window, and it is cancelled on completion or on destroy.
        /// </summary>
        private ScheduledJob myStartDialogJob;
        private Dialog myStartDialog;
        /// <summary>
        /// Listens for the pause window only while the start dialog sequence is pending. It is
        /// unlistened when the dialog ends or when there is no dialog.
        /// </summary>
        private IListenerHolder myPauseWindowListener;

        /// <summary>
        /// Z value written into the final path checkpoint of a helicopter, so that its flight ends
        /// on this layer.
        /// </summary>
        public static int myHelicopterFlightLayer = 25;
        /// <summary>
        /// Speed multipliers for each unit type. onLoaded resets all of them to 1. Boosters raise
        /// only the run coefficients and onFinishBooster sets them back to 1. The helicopter run
        /// coefficient also divides the duration of every helicopter tween, so a value of 2 halves
        /// takeoff, landing and engine times.
        /// </summary>
        public static float myHelicopterRunSpeedCoeff = 1f;
        public static float myHelicopterJobSpeedCoeff = 1f;
        public static float myBoatRunSpeedCoeff = 1f;
        public static float myBoatJobSpeedCoeff = 1f;
        public static float myBulldozerRunSpeedCoeff = 1f;
        public static float myBulldozerJobSpeedCoeff = 1f;
        public static float myCraneRunSpeedCoeff = 1f;
        public static float myCraneJobSpeedCoeff = 1f;
        public static float myLiftCabineRunSpeedCoeff = 1f;
        public static float myLiftCabineJobSpeedCoeff = 1f;
        public static float myPlaneRunSpeedCoeff = 1f;
        public static float myPlaneJobSpeedCoeff = 1f;
        public static float myTrainRunSpeedCoeff = 1f;
        public static float myTrainJobSpeedCoeff = 1f;
        public static float myFiremanJobSpeedCoeff = 1f;
        public static float myMedicJobSpeedCoeff = 1f;
        public static float myPolicemanJobSpeedCoeff = 1f;

        private static readonly Str strHerobase = Str.create("herobase");
        private static readonly Str str_liftcable = Str.create("liftcable");

        /// <summary>
        /// Crafting recipes. Each key is the variable of the crafted result, and each value lists
        /// pairs of part variable and the count of that part that one craft needs.
        /// registerCraftCheckers listens on every part variable.
        /// </summary>
        public static KeyValueMap<Str, List<Pair<Str, int>>> myCraftMap = createCraftMap();

        /// <summary>
        /// Variable names watched by registerCollectiblesCheckers. Each of them fires a
        /// CollectibleFoundEvent whenever its value changes to more than zero.
        /// </summary>
        private static List<Str> rarePlants =
            new List<Str>
            {
                Str.create("evidenceTag0"),
                Str.create("evidenceTag1"),
                Str.create("evidenceTag2"),
                Str.create("evidenceTag3"),
                Str.create("evidenceTag4"),
                Str.create("evidenceTag5"),
                Str.create("evidenceTag6"),
            };

        /// <summary>
        /// Variable names watched by registerbattonMapCheckers, which fires a battonMapFoundEvent
        /// on any positive value.
        /// </summary>
        private static List<Str> battonMap =
            new List<Str>
            {
                Str.create("BonusButton0"),
                Str.create("BonusButton1"),
                Str.create("BonusButton2"),
                Str.create("BonusButton3"),
                Str.create("BonusButton4"),
                Str.create("BonusButton5"),
                Str.create("BonusButton6"),
                Str.create("BonusButton7"),
                Str.create("BonusButton8"),
                Str.create("BonusButton9"),
                Str.create("BonusButton10"),
                Str.create("BonusButton11"),
                Str.create("BonusButton12"),
                Str.create("BonusButton13"),
                Str.create("BonusButton14"),
                Str.create("BonusButton15"),
                Str.create("BonusButton16"),
                Str.create("BonusButton17"),
                Str.create("BonusButton18"),
                Str.create("BonusButton19"),
                Str.create("BonusButton20"),
                Str.create("BonusButton21"),
            };

        /// <summary>
        /// Variable names watched by registercriminalTagCheckers, which fires a
        /// CriminalTagsFoundEvent on any positive value.
        /// </summary>
        private static List<Str> criminalTag =
            new List<Str>
            {
                Str.create("criminalTag0"),
                Str.create("criminalTag1"),
                Str.create("criminalTag2"),
                Str.create("criminalTag3"),
                Str.create("criminalTag4"),
            };

        /// <summary>
        /// Roles paired with the variables that stop their ambient sound loop in addSoundOnLvl.
        /// sandfog, sandwirl and barrier26 all share the sandfogVar variable.
        /// </summary>
        private static readonly Str snake = Str.create("snake");
        private static readonly Str maroder = Str.create("maroder");
        private static readonly Str sandfog = Str.create("sandfog");
        private static readonly Str sandwirl = Str.create("sandwirl");
        private static readonly Str barrier26 = Str.create("barrier26");
        private static readonly Str lightingrod = Str.create("lightingrod");
        private static readonly Str snakeVar = Str.create("snakeKill");
        private static readonly Str maroderVar = Str.create("maroderOnLvl");
        private static readonly Str sandfogVar = Str.create("installationscentistOff");
        private static readonly Str lightingrodVar = Str.create("lightingrodActivated");

        private static readonly Str str_manLogicForLiftAvailable = Str.create("manLogicForLiftAvailable");
        private static readonly Str str_liftArrivedHome = Str.create("liftArrivedHome");
        /// <summary>
        /// Gates lift requests. It goes from 0 to 1 on the first lift request and returns to 0 when
        /// str_liftArrivedHome becomes positive. While it is 1, further requests are ignored.
        /// </summary>
        private int myPersonsWaitingLiftCounter;
        /// <summary>
        /// Cached on the first lift request from every entity with the lift role. Later requests
        /// reuse this array without querying again.
        /// </summary>
        private ForwardingEntity[] myLiftTargets;

        /// <summary>
        /// Key under which helicopterLanding stores its tween in the helicopter's tween component.
        /// The WorkerFreeEvent listener reads the tween back under this key.
        /// </summary>
        private static readonly Str str_landingTween = Str.create("landingTween");
        /// <summary>
        /// Type given to a tutorial script while hints are off. Because it differs from
        /// str_tutorial, enableScriptsForType(str_tutorial, false) does not stop that script.
        /// </summary>
        public static readonly Str str_tutorial_ = Str.create("tutorial_");

        private static readonly DarkenAllObjects darkenAllObjects = new DarkenAllObjects();
        private static readonly RemoveDarkenAllObjects removeDarkenAllObjects = new RemoveDarkenAllObjects();

        private List<ForwardingEntity> myBoosterUpgradeEntitiesList;
        private IListenerHolder myAddLabelActionEventListenerHolder;
        private IListenerHolder myBoosterRemoveBlockersListenerHolder;
        private IListenerHolder myBoosterUpgradeProductionListenerHolder;

        /// <summary>
        /// Builds the recipe table read by registerCraftCheckers. For example, "bugradar" is
        /// crafted once "earthradarscreen", "earthradar" and "radarpart1" each reach at least 1.
        /// </summary>
        private static KeyValueMap<Str, List<Pair<Str, int>>> createCraftMap()
        {
            KeyValueMap<Str, List<Pair<Str, int>>> craftMap = new KeyValueMap<Str, List<Pair<Str, int>>>();
            craftMap.set(Str.create("capsulemachine"), new List<Pair<Str, int>>
            {
                new Pair<Str, int>(Str.create("energyconverter"), 1),
                new Pair<Str, int>(Str.create("fans"), 1),
                new Pair<Str, int>(Str.create("catapult"), 1),
            });
            craftMap.set(Str.create("rt12flamethrower"), new List<Pair<Str, int>>
            {
                new Pair<Str, int>(Str.create("rt12flamethrowerpart1"), 1),
                new Pair<Str, int>(Str.create("rt12flamethrowerpart2"), 1),
                new Pair<Str, int>(Str.create("rt12flamethrowerpart3"), 1),
            });
            craftMap.set(Str.create("bugradar"), new List<Pair<Str, int>>
            {
                new Pair<Str, int>(Str.create("earthradarscreen"), 1),
                new Pair<Str, int>(Str.create("earthradar"), 1),
                new Pair<Str, int>(Str.create("radarpart1"), 1),
            });
            return craftMap;
        }

        /// <summary>
        /// Becomes true after the first showStartLevelText call and false again after the destroy
        /// handler runs.
        /// </summary>
        public static bool isGameplayPauseEventListenerInitialized()
        {
            return myGameplayPauseEventListenerHolder != null;
        }

        /// <summary>
        /// The grid sizes are ignored, and the structure is prepared with a null argument.
        /// </summary>
        public override void prepareForEditor(int xSize, int ySize)
        {
            prepareStructure(null);
        }

        public override bool isReadyToStart()
        {
            return myStartGameplay;
        }

        public override void setReadyToStart(bool value)
        {
            myStartGameplay = value;
        }

        public string getLevelWindowTitle()
        {
            return myLevelWindowTitle;
        }

        public string getLevelWindowDescription()
        {
            return myLevelWindowDescription;
        }

        public string getLevelWindowIcon()
        {
            return myLevelWindowIcon;
        }

        /// <summary>
        /// In newbie game mode the three-star time limit is extended. For example, a base time of
        /// 120 plus a NewbieMode3StarsExtraTime of 30 returns 150, while any other mode returns the
        /// base time of 120.
        /// </summary>
        public override float getLevel3StarsTime()
        {
            if (GameContext.gameMode() == RescueTeamStrings.str_newbie)
            {
                return base.getLevel3StarsTime() + GameConfig.NewbieMode3StarsExtraTime;
            }

            return base.getLevel3StarsTime();
        }

        /// <summary>
        /// Empty texts are not written, so a level without them falls back to placeholders on the
        /// next load. A placeholder that was filled in by _unSerializeImpl is not empty, though, so
        /// saving after a load writes it back, for example "%levelWindowTitle7%" for level 7.
        /// </summary>
        public override void serialize(JsonSerializer serializer)
        {
            if (!string.IsNullOrEmpty(myLevelWindowTitle))
            {
                serializer.add("levelWindowTitle", myLevelWindowTitle);
            }

            if (!string.IsNullOrEmpty(myLevelWindowDescription))
            {
                serializer.add("levelWindowDescription", myLevelWindowDescription);
            }

            if (!string.IsNullOrEmpty(myLevelWindowIcon))
            {
                serializer.add("levelWindowIcon", myLevelWindowIcon);
            }

            base.serialize(serializer);
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            // The base data is read first, and only then are the placeholders built from
            // getLevelNum().
            base._unSerializeImpl(serializer, callOnCreate);

            myLevelWindowTitle = serializer.getString("levelWindowTitle", "");
            if (string.IsNullOrEmpty(myLevelWindowTitle))
            {
                // Example: with no stored title on level 12, the title becomes
                // "%levelWindowTitle12%".
                myLevelWindowTitle = "%levelWindowTitle" + getLevelNum() + "%";
            }

            myLevelWindowDescription = serializer.getString("levelWindowDescription", "");
            if (string.IsNullOrEmpty(myLevelWindowDescription))
            {
                myLevelWindowDescription = "%levelWindowDescription" + getLevelNum() + "%";
            }

            myLevelWindowIcon = serializer.getString("levelWindowIcon", "");
        }

        /// <summary>
        /// The NameComponent is fetched before the editor check. In editor mode the method then
        /// stops, so myWorkerBase stays unset and lift cables keep their alpha.
        /// </summary>
        protected override void onEntityLoaded(int layer, ForwardingEntity entity)
        {
            base.onEntityLoaded(layer, entity);

            NameComponent spotComp = entity.GetComponent<NameComponent>(NameComponent.index);

            if (GameContext.isEditorMode())
                return;

            if (spotComp.GameObjectType() == strHerobase)
            {
                myWorkerBase = entity;
                return;
            }

            if (spotComp.GameObjectType() == str_liftcable)
            {
                MeshAnimationComponent transformMeshComponent = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
                // Lift cable meshes are made fully transparent at load. updateShader is what makes
                // the new alpha take effect.
                transformMeshComponent.Animator().rendererHolder.setAlpha(0.0f);
                transformMeshComponent.Animator().rendererHolder.updateShader();
            }
        }

        private static void addFog()
        {
            fogScreen = GameContext.windowManager.createFogScreen(WindowType.System);
            fogScreen.name = "fog: levelLoaded";
        }

        private static void removeFog()
        {
            // The comparison casts to UnityEngine.Object, so Unity's overloaded equality applies
            // and a fog object Unity has already destroyed also counts as null.
            if ((UnityEngine.Object) fogScreen != (UnityEngine.Object) null)
            {
                fogScreen.destroy();
                fogScreen = null;
            }
        }

        /// <summary>
        /// Level entry point. The order matters: the coefficients are reset before base.onLoaded,
        /// the foreword is queued, and then, outside editor mode only, the birds, the start dialog,
        /// event listeners, unit factories, booster timings, lift gating, sounds and the
        /// collectible and crafting checkers are set up. Each listener that has a matching destroy
        /// handler is removed when the level is destroyed.
        /// </summary>
        public override void onLoaded()
        {
            // The coefficients are static, so without this reset a booster that was active when
            // the previous level ended would keep speeding up units in this one.
            clearSpeedLogicCoefficient();
            myWorkerRunSpeedCoeff = 1f;
            myWorkerJobSpeedCoeff = 1f;
            myCharacterRunSpeedCoeff = 1f;
            myCharacterJobSpeedCoeff = 1f;
            myHelicopterRunSpeedCoeff = 1f;
            myHelicopterJobSpeedCoeff = 1f;
            myBoatRunSpeedCoeff = 1f;
            myBoatJobSpeedCoeff = 1f;
            myBulldozerRunSpeedCoeff = 1f;
            myBulldozerJobSpeedCoeff = 1f;
            myCraneRunSpeedCoeff = 1f;
            myCraneJobSpeedCoeff = 1f;
            myLiftCabineRunSpeedCoeff = 1f;
            myLiftCabineJobSpeedCoeff = 1f;
            myPlaneRunSpeedCoeff = 1f;
            myPlaneJobSpeedCoeff = 1f;
            myTrainRunSpeedCoeff = 1f;
            myTrainJobSpeedCoeff = 1f;
            myFiremanJobSpeedCoeff = 1f;
            myMedicJobSpeedCoeff = 1f;
            myPolicemanJobSpeedCoeff = 1f;
            
            base.onLoaded();

            GameContext.logicManager.getVariable(SystemStrings.str_IsTutorialActive).setValue(0);

            // The callback runs after the foreword. A pending briefing delegate is taken and
            // cleared before it is invoked, so it runs only once. In that case the normal start
            // path is skipped, meaning gameplay is not paused and tasks and achievements are not
            // started here.
            GameContext.getApp().processForeword(getWindowName(), () =>
            {
                VoidAction briefingCompletedDelegate = GameContext.getApp().getBriefingCompletedDelegate();
                if (briefingCompletedDelegate != null)
                {
                    VoidAction onBriefingCompletedDelegate = briefingCompletedDelegate;
                    GameContext.getApp().setBriefingCompletedDelegate(null);
                    onBriefingCompletedDelegate();
                    return;
                }

                // Level logic is paused first. After a 100 ms delay, achievements start listening
                // for this level, the first click is awaited and task listening begins.
                GameTime.SetPausedByLevelLogic(true);
                GameContext.jobProcessor.Schedule(100, () =>
                {
                    AchieveManager.startListen(getLevelNum());
                    RescueTeamLevel.myWaitForFirstClick = true;

                    startTasksListening();
                }, "gameplay:started", false, 0);
            });

            // Everything below is set up only in play mode. The foreword callback above is
            // registered in editor mode too.
            if (GameContext.isEditorMode())
                return;

            if (myEagleHolder == null)
            {
                myEagleHolder = new BirdsHolder();
                // The setup arguments are passed as they stand. Only the resource name and the
                // sequence differ between the three holders, together with some of the numbers.
                myEagleHolder.setup(Str.create("birds1"), SystemStrings.str_run1, 29, 30000, 60000, 0.025f, 1f, 1.2f);
            }

            myEagleHolder.activate();

            if (myGullHolder == null)
            {
                myGullHolder = new BirdsHolder();
                myGullHolder.setup(Str.create("birds2"), SystemStrings.str_run1, 29, 10000, 60000, 0.025f, 0.5f, 0.7f);
            }

            myGullHolder.activate();
            
            if (myBird3Holder == null)
            {
                myBird3Holder = new BirdsHolder();
                myBird3Holder.setup(Str.create("birds3"), SystemStrings.str_run0, 29, 50000, 60000, 0.025f, 0.5f, 0.7f);
            }

            myBird3Holder.activate();

            // The dialog path runs only when the level has no foreword comics. Objects are
            // darkened, tutorial fog is opened, and the start dialog is scheduled for 1200 ms
            // later.
            if (Comics.getForewordComics(getWindowName()) == null)
            {
                darkenAllObjects.execute(null, Time.deltaTime);
                TutorialManager.openFogScreen();
                // Captured by the pause listener. It records whether the tutorial fog was open
                // when the pause window opened, so the fog is reopened only if it had been open.
                bool wasTutorialFogScreen = true;
                // While the pause window is open, the pending dialog job is cancelled and the
                // tutorial fog is closed. When the pause window closes, a cancelled job is resumed
                // and the fog comes back. Resume relies on myCancelled, so the job field must
                // still hold the same job.
                myPauseWindowListener = GameContext.eventRouter.registerListener<PauseWindowEvent>(evt =>
                {
                    if (evt.isOpen)
                    {
                        if (myStartDialogJob != null && !myStartDialogJob.myCancelled)
                        {
                            GameContext.jobProcessor.Cancel(myStartDialogJob);
                        }

                        wasTutorialFogScreen = TutorialManager.isFogScreenOpened();
                        if (wasTutorialFogScreen)
                        {
                            TutorialManager.closeFogScreen();
                        }
                    }
                    else
                    {
                        if (myStartDialogJob != null && myStartDialogJob.myCancelled)
                        {
                            GameContext.jobProcessor.Resume(myStartDialogJob);
                        }

                        if (wasTutorialFogScreen && !TutorialManager.isFogScreenOpened())
                        {
                            TutorialManager.openFogScreen();
                        }
                    }
                });
                myStartDialog = Dialog.getDialog(getWindowName(), Str.create("startDialog"));
                // The job cancels itself and clears the field so the pause listener stops touching
                // it. If the level has a "startDialog", it plays that dialog and goes on in
                // onStartDialogCompleted. Otherwise it tears the fog sequence down itself and
                // shows the start window at once.
                myStartDialogJob = GameContext.jobProcessor.Schedule(1200, () =>
                {
                    GameContext.jobProcessor.Cancel(myStartDialogJob);
                    myStartDialogJob = null;

                    if (myStartDialog != null)
                    {
                        GameContext.getApp().processDialog(myStartDialog, onStartDialogCompleted);
                    }
                    else
                    {
                        if (myPauseWindowListener != null)
                        {
                            myPauseWindowListener.unlisten();
                        }

                        TutorialManager.closeFogScreen();
                        showLevelStartWindow();
                    }
                }, "DialogStarterJob", false, 0);
            }

            // A produced resource increments the variable of the same name by the amount produced.
            // tryGetVariable returns null for names that have no variable, so such resources are
            // skipped.
            listenEvents<ResourceProducedEvent>(evt =>
            {
                CalcVarBase var = GameContext.logicManager.tryGetVariable(evt.RESOURCE_NAME);
                if (var != null)
                {
                    var.inc(evt.AMOUNT);
                }
            });

            // Only scripts of the tutorial type get the hook that can skip to their end when hints
            // are turned off.
            for (int i = 0; i < myScripts.Count; i++)
            {
                Manuscript script = myScripts[i];
                if (script.getType() == SystemStrings.str_tutorial)
                {
                    script.addAfterCommandExecuteDelegate(afterTutorialCommandExecuteHolder);
                }
            }

            // Undoes the start sequence when the level is destroyed. The on-hide delegate is
            // removed before hideNow, so hiding the window here does not start the
            // click-to-continue text. Achievements and the profile are saved only when the level
            // was not completed.
            addDestroyHandler(() =>
            {
                myEagleHolder.deactivate();
                myGullHolder.deactivate();
                myBird3Holder.deactivate();
                if (myStartLevelText != null)
                {
                    myStartLevelText.setActive(false);
                }

                TweenManager.removeTween(myStartLevelTextTween);

                if (myAddLabelActionEventListenerHolder != null)
                {
                    myAddLabelActionEventListenerHolder.unlisten();
                    myAddLabelActionEventListenerHolder = null;
                }

                if (myBoosterRemoveBlockersListenerHolder != null)
                {
                    myBoosterRemoveBlockersListenerHolder.unlisten();
                    myBoosterRemoveBlockersListenerHolder = null;
                }

                if (myBoosterUpgradeProductionListenerHolder != null)
                {
                    myBoosterUpgradeProductionListenerHolder.unlisten();
                    myBoosterUpgradeProductionListenerHolder = null;
                }

                TweenManager.removeTween(myLevelStartWindowTween);
                if (myLevelStartWindow != null)
                {
                    myLevelStartWindow.removeOnHideDelegate(showStartLevelText);
                    myLevelStartWindow.hideNow();
                }

                GameContext.jobProcessor.Cancel(myStartDialogJob);
                myStartDialogJob = null;
                if (myStartDialog != null && !myStartDialog.myIsFinished)
                {
                    myStartDialog.finish();
                }

                if (myGameplayPauseEventListenerHolder != null)
                {
                    myGameplayPauseEventListenerHolder.unlisten();
                    myGameplayPauseEventListenerHolder = null;
                }

                removeSpecialSelector();

                AchieveManager.stopListen();

                if (!isCompleted())
                {
                    AchieveManager.save("achieve");
                    GameContext.userProfile.save(false);
                }
            });

            // The worker factory builds an animated entity, gives it the runToWork behaviour tree
            // and starts it on the run0 sequence.
            GameContext.gameObjectDescriptorManager.registerRoleFabric(SystemStrings.str_worker,
                () =>
                {
                    ForwardingEntity workerEntity = createEntityForAnimator(GameConfig.WorkerMaName,
                        SystemStrings.str_run0);
                    UnitsManager.insertBrain(workerEntity,
                        AIEngine.getBTree(SystemStrings.str_runToWork));
                    MeshAnimationComponent transformMeshComponent =
                        workerEntity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
                    transformMeshComponent.Animator().setSequence(SystemStrings.str_run0);
                    return workerEntity;
                });

            // The helicopter factory uses the same runToWork tree as a worker, but it starts on
            // the work0 sequence.
            GameContext.gameObjectDescriptorManager.registerRoleFabric(RescueTeamStrings.str_helicopter,
                () =>
                {
                    ForwardingEntity helicopterEntity = createEntityForAnimator(RescueTeamStrings.str_heli,
                        SystemStrings.str_work0);
                    UnitsManager.insertBrain(helicopterEntity,
                        AIEngine.getBTree(SystemStrings.str_runToWork));
                    MeshAnimationComponent transformMeshComponent =
                        helicopterEntity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
                    transformMeshComponent.Animator().setSequence(SystemStrings.str_work0);
                    return helicopterEntity;
                });

            CalcVarBase workerEntityVariable = GameContext.logicManager.getVariable(SystemStrings.str_worker);

            // The workers variable is cast to int, so a fractional value is truncated. For
            // example, 3.7 registers 3 workers.
            UnitWorkQueue.registerWorkersAmount(SystemStrings.str_worker, (int) workerEntityVariable.getValue());

            // Each booster change is announced as an ActionEvent named "boosterstart:" or
            // "boosterfinish:" followed by the booster name. The event is fired before the
            // booster's effect is applied or removed.
            listenEvents<BoosterEvent>(evt =>
            {
                if (evt.isStarted)
                {
                    GameContext.eventRouter.fireEvent(new ActionEvent("boosterstart:" + evt.boosterName.String));

                    onStartBooster(evt.boosterName);
                }
                else
                {
                    GameContext.eventRouter.fireEvent(new ActionEvent("boosterfinish:" + evt.boosterName.String));

                    onFinishBooster(evt.boosterName);
                }
            });

            registerListenersforVehicles();

            // The ozonizer time variable is set to 2000 when shop item 13 is owned and to 4000
            // otherwise.
            if (RescueTeamLogicHelper.isShopItemPurchased(13))
            {
                GameContext.logicManager.setVariableValue(Str.create("ozonizertimevar"), 2000);
            }
            else
            {
                GameContext.logicManager.setVariableValue(Str.create("ozonizertimevar"), 4000);
            }

            // This is an insertion sort over the "booster." start variables, ordered by
            // timeToEnable. For example, times 30, 10 and 20 give the list [10, 20, 30]. The
            // comparison is strict, so a booster whose time equals an existing one goes after it,
            // and a null value adds no entry.
            if (startValues != null)
            {
                List<Variable> variables = startValues.getVariablesList();
                for (int index = 0; index < variables.Count; index++)
                {
                    Str variableName = variables[index].getName();
                    if (variableName.String.Contains("booster."))
                    {
                        object value = variables[index].getValue();
                        if (value != null)
                        {
                            BoosterTimePair boosterTimePair = new BoosterTimePair();
                            boosterTimePair.boosterName = variableName;
                            boosterTimePair.timeToEnable = TypeConvert.asFloat(value);

                            // The loop runs one step past the end so that it can append a booster
                            // whose time is not below any existing entry.
                            for (int i = 0; i <= myBoosterNamesAndTimes.Count; ++i)
                            {
                                if (i == myBoosterNamesAndTimes.Count)
                                {
                                    myBoosterNamesAndTimes.Add(boosterTimePair);
                                    break;
                                }

                                if (boosterTimePair.timeToEnable < myBoosterNamesAndTimes[i].timeToEnable)
                                {
                                    myBoosterNamesAndTimes.Insert(i, boosterTimePair);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            addSpecialSelectorToWorkerBase();

            listenEvents<CantDoActionsEvent>( evt =>
            {
                GameContext.audioManager.playSound( "path_blocked", false, 8, false );
            } );
            
            // On each trigger, the completed tasks are counted again. The sound plays only when
            // the count grew. For example, going from 2 to 3 plays it, while going from 3 to 2
            // just stores 2 silently.
            listenEvents<TriggerEvent>( evt =>
            {
                currentCountCompletedTasks = 0;
                for ( int i = 0; i < getTasksCount(); i++ )
                {
                    if ( getTask( i ).isComplete() )
                    {
                        currentCountCompletedTasks++;
                    }
                }

                if ( currentCountCompletedTasks > previousCountCompletedTasks )
                {
                    GameContext.audioManager.playSound( "task_completed", false, 8, false );
                }
                previousCountCompletedTasks = currentCountCompletedTasks;
            } );
            
            // The craft sound plays only for boosters that have a button index, meaning those
            // found among the start variables.
            listenEvents<BoosterEvent>( evt =>
            {
                if ( evt.isStarted )
                {
                    if ( getBoosterButtonIndex( evt.boosterName ) > 0 )
                    {
                        GameContext.audioManager.playSound( "craft_activated", false, 8, false );
                    }
                }
            } );
            
            listenEvents<BoosterAvailableEvent>( evt =>
            {
                GameContext.audioManager.playSound( "craft_activated", false, 8, false );
            } );
            
            listenEvents<CheckMarkEvent>( evt =>
            {
                if ( evt.isAdded )
                {
                    GameContext.audioManager.playSound( "queue_add", false, 8, false );
                }
                
                if ( evt.isCanceled )
                {
                    GameContext.audioManager.playSound( "queue_remove", false, 8, false );
                }
            } );
            
            listenEvents<HouseBuildReadyEvent>(  evt =>
            {
                GameContext.audioManager.playSound( "building_ready", false, 8, false );
            } );

            myPersonsWaitingLiftCounter = 0;
            // Only the first buy request on a lift-role entity has an effect while no lift trip is
            // pending. It marks a trip as pending and disables clicks on every valid lift entity,
            // so no second request can start.
            listenEvents<DoActionsEvent>(evt =>
            {
                if (evt.feature.getName() == SystemStrings.str_buyObject &&
                    EntityUtils.getRole(evt.entity) == str_manLogicForLiftAvailable &&
                    myPersonsWaitingLiftCounter == 0)
                {
                    myPersonsWaitingLiftCounter++;
                    if (myLiftTargets == null)
                    {
                        List<ForwardingEntity> liftTargets = GameContext.gameObjectDescriptorManager.getEntitiesWithRole(str_manLogicForLiftAvailable);
                        myLiftTargets = liftTargets.ToArray();
                    }

                    for (int i = 0; i < myLiftTargets.Length; i++)
                    {
                        if (EntityUtils.isEntityValid(myLiftTargets[i]))
                        {
                            EntityUtils.disableClickActions(myLiftTargets[i]);
                        }
                    }
                }
            });

            // When str_liftArrivedHome turns positive, the gate is reopened and clicks are enabled
            // again on the cached lift entities. The listener id is kept so that the destroy
            // handler below can remove the listener.
            ulong liftListenerId = GameContext.logicManager.getVariable(str_liftArrivedHome).addValueListener((calcVar, oldValue, newValue) =>
            {
                if (TypeConvert.asInt(newValue) > 0)
                {
                    myPersonsWaitingLiftCounter = 0;
                    if (myLiftTargets != null)
                    {
                        for (int i = 0; i < myLiftTargets.Length; i++)
                        {
                            if (EntityUtils.isEntityValid(myLiftTargets[i]))
                            {
                                EntityUtils.enableClickActions(myLiftTargets[i]);
                            }
                        }
                    }
                }
            });

            addDestroyHandler(() =>
            {
                GameContext.logicManager.getVariable(str_liftArrivedHome).removeValueListener(liftListenerId);
            });

            addSoundListeners();
            registerCraftCheckers();
            registerCollectiblesCheckers();
            registercriminalTagCheckers();
            registerbattonMapCheckers();
        }

        /// <summary>
        /// Adds a listener to every part variable of every recipe. On any change to a part, all
        /// parts of that recipe are checked against their required counts. If all are met, the
        /// result goes up by 1, each part goes down by its count and a CraftCompletedEvent is
        /// fired. The decrements trigger the listeners again, but the check then fails. Each
        /// listener is removed on destroy.
        /// </summary>
        private void registerCraftCheckers()
        {
            foreach (KeyValueMap<Str, List<Pair<Str, int>>>.MapEntry entry in myCraftMap)
            {
                Str resultName = entry.Key;
                List<Pair<Str, int>> partNames = entry.Value;
                for (int i = 0; i < partNames.Count; i++)
                {
                    CalcVarBase partVar = GameContext.logicManager.getVariable(partNames[i].getFirst());
                    ulong listenerId = partVar.addValueListener((calcVar, value, newValue) =>
                    {
                        bool allPartsCollected = true;
                        // The loop locals are fresh on every iteration, so each listener closes
                        // over its own recipe name and part variable.
                        List<Pair<Str, int>> parts = myCraftMap.get(resultName);
                        for (int j = 0; j < parts.Count; j++)
                        {
                            // For example, for "capsulemachine" with energyconverter 1, fans 1 and
                            // catapult 0, the check fails. When catapult becomes 1, capsulemachine
                            // rises by 1 and all three parts drop back to 0.
                            if (GameContext.logicManager.getVariableValueAsInt(parts[j].getFirst()) < parts[j].getSecond())
                            {
                                allPartsCollected = false;
                            }
                        }

                        if (allPartsCollected)
                        {
                            GameContext.logicManager.getVariable(resultName).inc(1);
                            for (int j = 0; j < parts.Count; j++)
                            {
                                GameContext.logicManager.getVariable(parts[j].getFirst()).dec(parts[j].getSecond());
                            }

                            GameContext.eventRouter.fireEvent(new CraftCompletedEvent(resultName, partNames));
                        }
                    });

                    addDestroyHandler(() =>
                    {
                        partVar.removeValueListener(listenerId);
                    });
                }
            }
        }

        /// <summary>
        /// A found event is fired each time one of these variables changes to a positive value. It
        /// is not limited to the first time.
        /// </summary>
        private void registerCollectiblesCheckers()
        {
            for (int i = 0; i < rarePlants.Count; i++)
            {
                Str resultName = rarePlants[i];
                CalcVarBase partVar = GameContext.logicManager.getVariable(resultName);
                ulong listenerId = partVar.addValueListener((calcVar, value, newValue) =>
                {
                    if (newValue > 0f)
                    {
                        GameContext.eventRouter.fireEvent(new CollectibleFoundEvent(resultName, true));
                    }
                });

                addDestroyHandler(() =>
                {
                    partVar.removeValueListener(listenerId);
                });
            }
        }

        /// <summary>
        /// Works like registerCollectiblesCheckers, but over battonMap, and it fires
        /// battonMapFoundEvent.
        /// </summary>
        private void registerbattonMapCheckers()
        {
            for (int i = 0; i < battonMap.Count; i++)
            {
                Str resultName = battonMap[i];
                CalcVarBase partVar = GameContext.logicManager.getVariable(resultName);
                ulong listenerId = partVar.addValueListener((calcVar, value, newValue) =>
                {
                    if (newValue > 0f)
                    {
                        GameContext.eventRouter.fireEvent(new battonMapFoundEvent(resultName, true));
                    }
                });

                addDestroyHandler(() =>
                {
                    partVar.removeValueListener(listenerId);
                });
            }
        }

        /// <summary>
        /// Works like registerCollectiblesCheckers, but over criminalTag, and it fires
        /// CriminalTagsFoundEvent.
        /// </summary>
        private void registercriminalTagCheckers()
        {
            for (int i = 0; i < criminalTag.Count; i++)
            {
                Str resultName = criminalTag[i];
                CalcVarBase partVar = GameContext.logicManager.getVariable(resultName);
                ulong listenerId = partVar.addValueListener((calcVar, value, newValue) =>
                {
                    if (newValue > 0f)
                    {
                        GameContext.eventRouter.fireEvent(new CriminalTagsFoundEvent(resultName, true));
                    }
                });

                addDestroyHandler(() =>
                {
                    partVar.removeValueListener(listenerId);
                });
            }
        }

        /// <summary>
        /// Maps unit departures and arrivals to sounds by the role's string value. Roles not listed
        /// play nothing. It then starts the ambient loops for hazard roles present in the level.
        /// </summary>
        private void addSoundListeners()
        {
            listenEvents<WorkerEvent>(evt =>
            {
                switch (evt.worker.String)
                {
                    case "worker":
                        GameContext.audioManager.playSound("worker_out", false, 2);
                        break;
                    case "fireman":
                        GameContext.audioManager.playSound("firefighter_out0", false, 3);
                        break;
                    case "policeman":
                        GameContext.audioManager.playSound("cop_out", false, 3);
                        break;
                    case "medic":
                        GameContext.audioManager.playSound("medic_out", false, 3);
                        break;
                    case "gooddog":
                        GameContext.audioManager.playSound("dog_happily_barking", false, 1);
                        break;
                    case "cranemachine":
                        GameContext.audioManager.playSound("construction_crane_apart", false, 0);
                        break;
                    case "robotloader":
                        GameContext.audioManager.playSound("loader", false, 0);
                        break;
                    case "bulldozer":
                        GameContext.audioManager.playSound("machine", false, 0);
                        break;
                    case "boat":
                        GameContext.audioManager.playSound("boat_start", false, 0);
                        break;
                }
            });

            // A fireman, policeman or medic coming back shares the "worker_in" sound. Each role
            // passes its own third argument, as listed.
            listenEvents<WorkerParkedEvent>(evt =>
            {
                switch (evt.myWorkerRole.String)
                {
                    case "boat":
                        GameContext.audioManager.playSound("boat_stop", false, 0);
                        break;
                    case "worker":
                        GameContext.audioManager.playSound("worker_in", false, 2);
                        break;
                    case "fireman":
                    case "policeman":
                    case "medic":
                        GameContext.audioManager.playSound("worker_in", false, 3);
                        break;
                    case "gooddog":
                        GameContext.audioManager.playSound("worker_in", false, 1);
                        break;
                }
            });

            addSoundOnLvl(snake, snakeVar, "snake", 0);
            addSoundOnLvl(maroder, maroderVar, "maroder", 0);
            // Several roles share a variable and a target count of 1, so their loop stops as soon
            // as sandfogVar reaches 1, however many entities there are.
            addSoundOnLvl(sandfog, sandfogVar, "tornado", 1);
            addSoundOnLvl(sandwirl, sandfogVar, "tornado", 1);
            addSoundOnLvl(barrier26, sandfogVar, "tornado", 1);
            addSoundOnLvl(lightingrod, lightingrodVar, "lighting", 0);
        }

        /// <summary>
        /// Does nothing when no entity has the role. Otherwise it schedules the sound job with a
        /// 25000 delay on the gameplay processor and cancels it once the variable reaches
        /// objectsCount. That count is specialCount when it is positive and the number of entities
        /// otherwise. For example, three snakes stop the job when snakeKill reaches 3.
        /// </summary>
        private void addSoundOnLvl(Str role, Str calcVarName, string soundName = null, int specialCount = 0)
        {
            List<ForwardingEntity> entities = GameContext.gameObjectDescriptorManager.getEntitiesWithRole(role);
            if (entities.Count > 0)
            {
                ScheduledJob soundJob = GameContext.gameplayProcessor.Schedule(25000, () =>
                {
                    GameContext.audioManager.playSound(soundName, false, 0);
                }, "soundOnLvl", true, 0);

                CalcVarBase calcVarBase = GameContext.logicManager.getVariable(calcVarName);
                int objectsCount = specialCount > 0 ? specialCount : entities.Count;
                ulong calcVarBaseListenerId = calcVarBase.addValueListener((calcVar, oldValue, newValue) =>
                {
                    if (TypeConvert.asInt(newValue) >= objectsCount)
                    {
                        GameContext.gameplayProcessor.Cancel(soundJob);
                    }
                });

                addDestroyHandler(() =>
                {
                    calcVarBase.removeValueListener(calcVarBaseListenerId);
                });
            }
        }

        /// <summary>
        /// Adds helicopter-specific flight handling on top of the shared unit events: takeoff,
        /// landing, altitude on the path, helipad choice and luggage carried by transport units.
        /// </summary>
        private void registerListenersforVehicles()
        {
            listenEvents<WorkerFreeEvent>(evt =>
            {
                // A helicopter that is freed while its stored landing tween is still running is
                // marked busy again with the work queue.
                if (evt.ROLE == RescueTeamStrings.str_helicopter)
                {
                    ITweener helicopterTween = EntityUtils.getTweenFromTweenComponent(evt.myWorker, str_landingTween);
                    if (helicopterTween != null && TweenManager.isTweenRunning(helicopterTween))
                    {
                        UnitWorkQueue.busyWorker(evt.ROLE, evt.myWorker);
                    }
                }
            });
            listenEvents<FinishWorkOnItemEvent>(evt =>
            {
                // A transport unit that finishes work on a luggage item hides the item and keeps
                // it on its blackboard. dropLuggage later reads it from there.
                if (evt.myWorker.GetComponent<LabelComponent>(LabelComponent.index).myLabels.Contains(RescueTeamStrings.str_transport) &&
                    evt.myEntity.GetComponent<LabelComponent>(LabelComponent.index).myLabels.Contains(RescueTeamStrings.str_luggage))
                {
                    EntityUtils.showEntity(false, evt.myEntity);
                    EntityUtils.setBlackboardValue(evt.myWorker, RescueTeamStrings.str_luggage, evt.myEntity);
                }

                // Any role containing "helicopter" takes off after finishing work. The current
                // speed delegate is captured first, so that it can be restored when the takeoff
                // ends.
                if (EntityUtils.getRole((ForwardingEntity) evt.myWorker).String.Contains("helicopter"))
                {
                    FloatFunc speedOriginalDelegate = evt.myWorker.GetComponent<ValueProviderComponent>(ValueProviderComponent.index).getValue;
                    helicopterTakeOff(evt.myWorker, speedOriginalDelegate);
                }
            });
            listenEvents<SendCharacterActionEvent>( evt =>
            {
                ForwardingEntity entity = evt.myEntity as ForwardingEntity;
                if ( entity != null )
                {
                    Str entityRole = EntityUtils.getRole(entity);
                    // For the out-of-screen helicopter, the shadow is lowered by the flight
                    // altitude in a zero-delay job, so the shadow stays on the ground while the
                    // body flies.
                    if ( entityRole == RescueTeamStrings.str_helicopterOutOfScreen )
                    {
                        GameContext.jobProcessor.Schedule(0, () =>
                        {
                            BaseObject shadowObject = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index).Animator().getShadow();
                            if (shadowObject != null)
                            {
                                Vector3 shadowPosition = shadowObject.transform.localPosition;
                                shadowObject.transform.localPosition = new Vector3(shadowPosition.x, shadowPosition.y - GameConfig.HelicopterAltitude(), shadowPosition.z);
                            }
                        }, "SetShadowPositionJob");
                    }

                    if (entityRole.String.Contains("helicopter"))
                    {
                        PathFollowerComponent pathFollowerComponent = entity.GetComponent<PathFollowerComponent>(PathFollowerComponent.index);

                        // The helicopter's destination is raised into the air. When the path ends,
                        // it lands on the target's owner dot.
                        helicopterSetTargetPositionAltitudeAndDistance(pathFollowerComponent);
                        pathFollowerComponent.onFinish = () =>
                        {
                            FloatFunc speedOriginalDelegate = entity.GetComponent<ValueProviderComponent>(ValueProviderComponent.index).getValue;
                            helicopterLanding(entity, speedOriginalDelegate, evt.myTarget, SystemStrings.str_owner);
                        };
                    }
                }
            });
            listenEvents<SendCharacterToBaseEvent>(evt =>
            {
                if (EntityUtils.getRole((ForwardingEntity) evt.myEntity).String.Contains("helicopter"))
                {
                    PathFollowerComponent pathFollowerComponent = evt.myEntity.GetComponent<PathFollowerComponent>(PathFollowerComponent.index);

                    // The final checkpoint is first replaced by the target's owner dot. Then
                    // helicopterSetTargetPositionAltitudeAndDistance adds the altitude, so the
                    // flight ends directly above the dot. For example, a dot at (4, 2) gives a
                    // checkpoint of (4, 2 + altitude, flight layer).
                    int checkpointsCount = pathFollowerComponent.myCheckpoints.Count;
                    if (checkpointsCount > 0)
                    {
                        Vector3 targetPosition = DotComponent.GetDotPosition(evt.myTarget, SystemStrings.str_owner);
                        pathFollowerComponent.myCheckpoints[checkpointsCount - 1] = new Vector3(targetPosition.x, targetPosition.y, myHelicopterFlightLayer);
                    }

                    helicopterSetTargetPositionAltitudeAndDistance(pathFollowerComponent);
                    pathFollowerComponent.onFinish = () =>
                    {
                        MeshAnimationComponent transformMeshComponent = evt.myEntity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
                        MeshAnimator meshAnimator = transformMeshComponent.Animator();

                        GameContext.jobProcessor.Schedule(0, () =>
                        {
                            meshAnimator.setSequence(SystemStrings.str_work1);
                            // The rotor animation slows from its current FPS down to 4 over the
                            // stop-engine time, divided by the run coefficient. After landing, the
                            // sequence switches back to work0 and the luggage is dropped.
                            TweenManager.addTween(new FloatTween(GameConfig.HelicopterStopEngineTime / myHelicopterRunSpeedCoeff, meshAnimator.getCurrentSequenceFPS(), 4f, EaseFunctions2.EaseIn, value => { int iValue = TypeConvert.asInt(value); meshAnimator.setCurrentSequenceFPS(iValue); }, true));
                        }, "SetHelicopterAnimationJob");

                        FloatFunc speedOriginalDelegate = evt.myEntity.GetComponent<ValueProviderComponent>(ValueProviderComponent.index).getValue;
                        helicopterLanding(evt.myEntity, speedOriginalDelegate, evt.myTarget, SystemStrings.str_owner, 0f, () =>
                        {
                            meshAnimator.setSequence(SystemStrings.str_work0);
                            dropLuggage(evt);
                        });
                    };
                }

                else if (evt.myEntity.GetComponent<LabelComponent>(LabelComponent.index).myLabels.Contains(RescueTeamStrings.str_transport))
                {
                    PathFollowerComponent pathFollowerComponent = evt.myEntity.GetComponent<PathFollowerComponent>(PathFollowerComponent.index);
                    pathFollowerComponent.onFinish = () =>
                    {
                        dropLuggage(evt);
                    };
                }
            });

            listenEvents<WorkerBaseFeatureEvent>(evt =>
            {
                if (EntityUtils.getRole(evt.myWorker).String.Contains("helicopter"))
                {
                    // The helicopter's base is swapped for the helipad with the shortest path from
                    // it. When there is no helipad, the base is left as it is.
                    List<ForwardingEntity> helipads = GameContext.gameObjectDescriptorManager.getEntitiesWithRole(RescueTeamStrings.str_helipad1);
                    if (helipads.Count > 0)
                    {
                        ForwardingEntity helipad = SendCharacter.getEntityWithShortestPath(evt.myWorker, helipads);
                        evt.myWorkerBaseFeature.myWorkerBaseEntity = helipad;
                    }
                }
            });

            listenEvents<WorkerRunningToEntity>(evt =>
            {
                if (evt.myActorRole.String.StartsWith("helicopter"))
                {
                    FloatFunc speedOriginalDelegate = evt.myWorker.GetComponent<ValueProviderComponent>(ValueProviderComponent.index).getValue;
                    MeshAnimationComponent meshAnimatorComponent = evt.myWorker.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);

                    // The rotor speeds up from 0 to 30 FPS over the run-engine time, divided by
                    // the run coefficient. The callback pins it at exactly 30.
                    ITweener setSpeedTween = new FloatTween(GameConfig.HelicopterRunEngineTime / myHelicopterRunSpeedCoeff, 0f, 30f, EaseFunctions2.EaseIn, value =>
                    {
                        meshAnimatorComponent.Animator().setCurrentSequenceFPS((float) value);
                    }, true);

                    setSpeedTween.SetCallback(() =>
                    {
                        meshAnimatorComponent.Animator().setCurrentSequenceFPS(30f);
                    });

                    TweenManager.addTween(setSpeedTween);

                    PathFollowerComponent pathFollowerComponent = evt.myWorker.GetComponent<PathFollowerComponent>(PathFollowerComponent.index);

                    // The path end is shifted by HelicopterLandingDistance along x. The landing
                    // uses the same distance, so the helicopter sets down beside the target rather
                    // than on top of it.
                    helicopterSetTargetPositionAltitudeAndDistance(pathFollowerComponent, GameConfig.HelicopterLandingDistance);

                    helicopterTakeOff(evt.myWorker, speedOriginalDelegate);

                    pathFollowerComponent.onFinish = () =>
                    {
                        helicopterLanding(evt.myWorker, speedOriginalDelegate, evt.myTarget, SystemStrings.str_owner, GameConfig.HelicopterLandingDistance, () =>
                        {
                            // After landing, the target is hidden unless it carries the
                            // "blockHidding" label.
                            if (!evt.myTarget.GetComponent<LabelComponent>(LabelComponent.index).myLabels.Contains(
                                Str.create("blockHidding")))
                            {
                               EntityUtils.showEntity(false, evt.myTarget);
                            }
                        });
                    };
                }
            });
        }

        /// <summary>
        /// Takes the luggage off the carrier's blackboard. If there is a target, the luggage is
        /// placed at its spawn dot, allowed to go home, and the blackboard entry is removed.
        /// Showing the luggage and firing the spot-unblocked event happen in a zero-delay job.
        /// Nothing happens when no luggage is stored.
        /// </summary>
        public void dropLuggage(SendCharacterToBaseEvent evt)
        {
            ForwardingEntity luggage = (ForwardingEntity) EntityUtils.getObjectFromBlackboard(evt.myEntity, RescueTeamStrings.str_luggage);
            if (luggage != null)
            {
                if (evt.myTarget != null)
                {
                    UnitsManager.placeEntityAtDot(luggage, SystemStrings.str_spawn_character, evt.myTarget);
                }

                EntityUtils.setBlackboardValue(luggage, RescueTeamStrings.str_canGoHome, "yes");
                GameObjectDescriptorManager.bindFeature(luggage, RescueTeamStrings.str_canGoHome, true);
                EntityUtils.removeBlackboardEntry(evt.myEntity, RescueTeamStrings.str_luggage);
                GameContext.jobProcessor.Schedule(0, () =>
                {
                    EntityUtils.showEntity(true, luggage);
                    GameContext.eventRouter.fireEvent(SpotNode.mySpotUnblocked);
                }, "ShowHelicopterLuggageJob");
            }
        }

        /// <summary>
        /// Lifts the helicopter by GameConfig.HelicopterAltitude() while the shadow moves down by
        /// the same amount, so the shadow stays put on the ground. The speed provider returns 0
        /// until the tween's callback restores the delegate that was passed in.
        /// </summary>
        private void helicopterTakeOff(Entity helicopter, FloatFunc speedDelegateOnFinish)
        {
            MeshAnimationComponent transformMeshComponent = helicopter.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
            BaseObject shadow = transformMeshComponent.Animator().getShadow();
            Vector3 shadowOriginalPosition = shadow != null ? shadow.transform.localPosition : new Vector3();

            ValueProviderComponent speedComponent = helicopter.GetComponent<ValueProviderComponent>(ValueProviderComponent.index);
            speedComponent.getValue = () => { return 0f; };

            ObjectTransform transformDataComponent = helicopter.GetComponent<ObjectTransform>(ObjectTransform.index);
            float y0 = transformDataComponent.y;

            // The duration is divided by the run coefficient. For example, a takeoff time of 1.0
            // with a helicopter booster coefficient of 2 takes 0.5.
            ITweener takeOffTween = new FloatTween(GameConfig.HelicopterTakeOffTime / myHelicopterRunSpeedCoeff, 0f, GameConfig.HelicopterAltitude(), EaseFunctions2.EaseIn,
                value =>
                {
                    float valueF = (float)value;
                    transformDataComponent.y = y0 + valueF;
                    if (shadow != null)
                    {
                        shadow.transform.localPosition = new Vector3(shadowOriginalPosition.x, shadowOriginalPosition.y - valueF,
                            shadowOriginalPosition.z);
                    }
                }, true);

            TweenManager.addTween(takeOffTween);

            takeOffTween.SetCallback(() =>
            {
                speedComponent.getValue = speedDelegateOnFinish;
            });

            GameContext.audioManager.playSound("heli_start", false, 0, false);
        }

        /// <summary>
        /// Moves the helicopter in a straight line from where it is to the target dot, plus
        /// landingDistance on x, while the shadow rises back by the altitude. The speed stays 0
        /// until the end, when the given delegate is restored and complete runs. The tween is
        /// stored under str_landingTween.
        /// </summary>
        private void helicopterLanding(Entity helicopter, FloatFunc speedDelegateOnFinish, Entity target, Str dotName = null, float landingDistance = 0f, ActionCallback complete = null)
        {
            MeshAnimationComponent transformMeshComponent = helicopter.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
            BaseObject shadow = transformMeshComponent.Animator().getShadow();
            Vector3 shadowOriginalPosition = shadow != null ? shadow.transform.localPosition : new Vector3();

            ObjectTransform transformDataComponent = helicopter.GetComponent<ObjectTransform>(ObjectTransform.index);
            ValueProviderComponent speedComponent = helicopter.GetComponent<ValueProviderComponent>(ValueProviderComponent.index);
            speedComponent.getValue = () => { return 0f; };

            float x0 = transformDataComponent.x;
            float y0 = transformDataComponent.y;
            Vector3 targetPos = DotComponent.GetDotPosition(target, dotName);

            ITweener landingTween = new FloatTween(GameConfig.HelicopterLandingTime / myHelicopterRunSpeedCoeff, 0f, 1f, EaseFunctions2.EaseIn,
                value =>
                {
                    float valueF = (float)value;
                    // Interpolates with the eased value. For example, x0 = 0, target x = 10,
                    // landingDistance = 2 and value = 0.5 give x = 6. At value 1, x = 12.
                    transformDataComponent.x = x0 + valueF * (targetPos.x - x0 + landingDistance);
                    transformDataComponent.y = y0 + valueF * (targetPos.y - y0);

                    if (shadow != null)
                    {
                        shadow.transform.localPosition = new Vector3(shadowOriginalPosition.x, shadowOriginalPosition.y + valueF * GameConfig.HelicopterAltitude(), shadowOriginalPosition.z);
                    }
                }, true);

            TweenManager.addTween(landingTween);

            landingTween.SetCallback(() =>
            {
                speedComponent.getValue = speedDelegateOnFinish;
                if (complete != null)
                {
                    complete();
                }
            });

            EntityUtils.addTweenToTweenComponent(helicopter, str_landingTween, landingTween, false);

            GameContext.audioManager.playSound("heli_stop", false, 0, false);
        }

        /// <summary>
        /// Only the last checkpoint changes, and an empty path is left as it is. For example, (5,
        /// 3, 0) with offsetX 1 and an altitude of 2 becomes (6, 5, myHelicopterFlightLayer).
        /// </summary>
        private void helicopterSetTargetPositionAltitudeAndDistance(PathFollowerComponent pathFollowerComponent, float offsetX = 0f)
        {
            int checkpointsCount = pathFollowerComponent.myCheckpoints.Count;
            if (checkpointsCount > 0)
            {
                Vector3 targetPosition = pathFollowerComponent.myCheckpoints[checkpointsCount - 1];
                pathFollowerComponent.myCheckpoints[checkpointsCount - 1] = new Vector3(targetPosition.x + offsetX, targetPosition.y + GameConfig.HelicopterAltitude(), myHelicopterFlightLayer);
            }
        }

        /// <summary>
        /// Called when the start dialog ends. It tears down the pause listener, the job and the
        /// fog. The start window is shown only when the dialog reports that it finished.
        /// </summary>
        private void onStartDialogCompleted()
        {
            if (myPauseWindowListener != null)
            {
                myPauseWindowListener.unlisten();
            }

            GameContext.jobProcessor.Cancel(myStartDialogJob);
            myStartDialogJob = null;
            TutorialManager.closeFogScreen();
            if (myStartDialog != null && myStartDialog.myIsFinished)
            {
                showLevelStartWindow();
            }
        }

        /// <summary>
        /// Runs when the level start window hides. It removes the start fog and builds the
        /// click-to-continue text once, with a background scaled to fit the text. It shows the text
        /// while the first click is awaited. On the first GameplayPauseEvent seen with gameplay not
        /// paused, it hides the text and marks gameplay as started.
        /// </summary>
        private void showStartLevelText()
        {
            GameContext.getLogger(LogLevel.debug)?.log("red", "Called showStartLevelText(), (myStartLevelText == null) == " + (myStartLevelText == null));

            removeFog();

            if (myStartLevelText == null)
            {
                myStartLevelText = BaseObject.createObject<TextObjectTMP>(null);
                myStartLevelText.name = "ClickToStartText";
                ComponentUtils.setScale(myStartLevelText.getRectTransform(), 1f);
                myStartLevelText.setAlignment("Center");
                myStartLevelText.setFontStyle(Str.create("ArialBoldWhite38_OutlineDarkRed"));
                myStartLevelText.setText("%click_to_continue%", "");
                GameContext.addToCurrentLevel(myStartLevelText);
                myStartLevelText.transform.localPosition = new Vector3(0f, -3.14f, 310f);
                myStartLevelText.addDestroyHandler(() =>
                {
                    if (myStartLevelTextTween != null)
                    {
                        myStartLevelTextTween.destroy(false);
                        myStartLevelTextTween = null;
                    }
                });

                MeshAnimatorObject bg = BaseObject.createObject<MeshAnimatorObject>(null);
                bg.setMesh(Str.create("messagebg2"));
                bg.name = "StartLevelTextBackground";
                myStartLevelText.addChild(bg, new Vector3());
                bg.transform.localPosition = new Vector3(0.0f, 0.0f, 0.01f);
                // The background is scaled so that its width equals the text width plus 0.5. For
                // example, a text width of 3.5 and a background width of 2 give a scale of 2 on x
                // and y.
                float scaleToFitText = (myStartLevelText.getTextWidth() + 0.5f) / bg.getBoundsSize().x;
                bg.transform.localScale = new Vector3(scaleToFitText, scaleToFitText, 1f);
            }

            if (myStartLevelTextTween == null)
            {
                myStartLevelTextTween = TweenFactory.BuildTransformPulseSequence(myStartLevelText.transform, false, 1f, 1.2f, 1f);
            }

            if (myWaitForFirstClick)
            {
                myStartLevelText.setActive(true);
                TweenManager.addTween(myStartLevelTextTween);
                myStartGameplay = false;
            }

            // Registered only once for all instances. The listener fires the "gameplay:started"
            // action only while myStartGameplay is still false.
            if (myGameplayPauseEventListenerHolder == null)
            {
                myGameplayPauseEventListenerHolder = GameContext.eventRouter.registerListener<GameplayPauseEvent>(evt =>
                {
                    if (!GameTime.IsGameplayPaused() && !myStartGameplay)
                    {
                        myStartLevelText.setActive(false);
                        TweenManager.removeTween(myStartLevelTextTween);
                        myStartGameplay = true;
                        GameContext.eventRouter.fireEvent(new ActionEvent("gameplay:started", (BaseObject) null));
                    }
                });
            }
        }

        /// <summary>
        /// The window is created, hidden and given its scale tween only the first time. On every
        /// call it is given the hide delegate, initialized and shown over fresh fog. The tween is
        /// rewound before it is re-added, so the intro animation plays from the start.
        /// </summary>
        private void showLevelStartWindow()
        {
            if (myLevelStartWindow == null)
            {
                myLevelStartWindow = GameContext.windowManager.openWindow<LevelStartWindow>(str_DataWindows_LevelStartWindow, WindowType.System, null, false);
                GameContext.addToCurrentLevel(myLevelStartWindow);
                myLevelStartWindow.hideNow();
                // Removing the darkening just before the window hides undoes the darkenAllObjects
                // call made when the start dialog path began.
                myLevelStartWindow.addOnBeforeHideDelegate(() =>
                {
                    removeDarkenAllObjects.execute(null, Time.deltaTime);
                });
                myLevelStartWindowTween = TweenFactory.BuildLocalScaleTween(myLevelStartWindow);
            }
            
            myLevelStartWindow.addOnHideDelegate(showStartLevelText);
            myLevelStartWindow.initialize();

            addFog();
            myLevelStartWindow.showNow();

            GameContext.audioManager.playSound( "start_playing", false, 8, false );

            LogicHelper.removeDarkenFromWindow(myLevelStartWindow);
            myLevelStartWindowTween.Rewind();
            TweenManager.addTween(myLevelStartWindowTween);
        }

        /// <summary>
        /// Places the shared selector effect just behind the target, at the target's z + 0.1,
        /// parented to the ground layer. It turns the selector's animation and object updates on.
        /// The effect is created once, with a flattened 1.1 by 0.55 scale.
        /// </summary>
        public void addSpecialSelector(Entity targetEntity)
        {
            TweenManager.removeTween(mySpecialSelectorTween);

            if (mySpecialSelector == null)
            {
                mySpecialSelector = (MeshAnimator) AnimatorRegistry.createFromResource(str_effectsphere1rotate);
                mySpecialSelector.setSequence(SystemStrings.str_idle0, SequenceSwitchType.Normal);
                mySpecialSelector.transform.localScale = new Vector3(1.1f, 0.55f, 1.0f);
                
                mySpecialSelector.addDestroyHandler(() =>
                {
                    if (mySpecialSelectorTween != null)
                    {
                        mySpecialSelectorTween.destroy(false);
                    }
                });
            }

            AnimationComponent animationComponent = mySpecialSelector.getEntity().GetComponent<AnimationComponent>(AnimationComponent.index);
            animationComponent.StartPlaying();
            GridgroundLayer.addChild(mySpecialSelector, new Vector3());
            ObjectTransform transformDataComponent = targetEntity.GetComponent<ObjectTransform>(ObjectTransform.index);
            mySpecialSelector.transform.localPosition = new Vector3(transformDataComponent.x, transformDataComponent.y, transformDataComponent.z + 0.1f);
            mySpecialSelector.rendererHolder.setAlpha(1.0f);
            mySpecialSelector.rendererHolder.updateShader();
            mySpecialSelector.setActive(true);
            mySpecialSelector.getEntity().GetComponent<ObjectReference>(ObjectReference.index).myIsUpdate = true;
            animationComponent.SetIsUpdate(true);
        }

        /// <summary>
        /// Hides the selector and stops its updates instead of destroying it. It is moved back
        /// under the current level so that it is no longer attached to the ground layer.
        /// </summary>
        public void removeSpecialSelector()
        {
            TweenManager.removeTween(mySpecialSelectorTween);

            if (mySpecialSelector == null)
                return;
            
            GameContext.addToCurrentLevel(mySpecialSelector);
            mySpecialSelector.getEntity().GetComponent<ObjectReference>(ObjectReference.index).myIsUpdate = false;
            mySpecialSelector.getEntity().GetComponent<AnimationComponent>(AnimationComponent.index)
                .SetIsUpdate(false);
            mySpecialSelector.setActive(false);
        }

        /// <summary>
        /// Runs after each command of a tutorial script. When the hint checkbox flag is not set,
        /// the script is renamed so that disabling all tutorial scripts spares it. It is then moved
        /// to just before its first end-of-tutorial library command, or ended outright when it has
        /// no such command or is already past it. On completion, its type is restored and
        /// IsTutorialActive is cleared.
        /// </summary>
        private void afterTutorialCommandExecuteHolder(Manuscript manuscript, IManuscriptExpression manuscriptExpression)
        {
            if (!GameContext.userProfile.hasFlagValue("CURRENT_HINT_CHECKBOX_STATE", true))
            {
                manuscript.setType(str_tutorial_);
                ManuscriptEngine.enableScriptsForType(SystemStrings.str_tutorial, false);
                int LibraryEndTutorialCommandFirstIndex = manuscript.getLibraryEndTutorialCommandFirstIndex();
                if (LibraryEndTutorialCommandFirstIndex >= 0 && manuscript.getCurrentCommand() < LibraryEndTutorialCommandFirstIndex)
                {
                    manuscript.setCurrentCommand(LibraryEndTutorialCommandFirstIndex - 1);
                }
                else
                {
                    manuscript.endOfScript();
                }

                manuscript.addCompletedListener(() =>
                {
                    manuscript.setType(SystemStrings.str_tutorial);
                    GameContext.logicManager.getVariable(SystemStrings.str_IsTutorialActive).setValue(0);
                });
            }
        }

        /// <summary>
        /// Applies a booster's effect by name. Unknown names apply nothing. A booster with a button
        /// index and a positive duration then gets an end job that fires a BoosterEvent with false
        /// as its second argument. Any earlier end job for the same button is cancelled first, so
        /// restarting a booster restarts its timer.
        /// </summary>
        private void onStartBooster(Str boosterName)
        {
            switch (boosterName.String)
            {
                case "booster.worker.add":
                    UnitWorkQueue.registerWorkersAmount(SystemStrings.str_worker, GameConfig.BoosterWorkerAdd);
                    GameContext.eventRouter.fireEvent(new WorkersAmountAtBaseChangedEvent(SystemStrings.str_worker, UnitWorkQueue.getWorkersAtBaseCount(SystemStrings.str_worker)));
                    break;
                case "booster.worker.speed":
                    myWorkerRunSpeedCoeff = GameConfig.BoosterWorkerRunspeed;
                    break;
                case "booster.vehicle":
                    myBulldozerRunSpeedCoeff = GameConfig.BoosterVehicleRunspeed();
                    myCraneRunSpeedCoeff = GameConfig.BoosterVehicleRunspeed();
                    myLiftCabineRunSpeedCoeff = GameConfig.BoosterVehicleRunspeed();
                    myPlaneRunSpeedCoeff = GameConfig.BoosterVehicleRunspeed();
                    myTrainRunSpeedCoeff = GameConfig.BoosterVehicleRunspeed();
                    break;
                case "booster.helicopter":
                    myHelicopterRunSpeedCoeff = GameConfig.BoosterHelicopterRunspeed;
                    break;
                case "booster.boat":
                    myBoatRunSpeedCoeff = GameConfig.BoosterBoatRunspeed;
                    break;
                case "booster.production.speed.bone":
                    applyProductionSpeedBooster(GameConfig.BoosterProductionspeed(), RescueTeamStrings.str_boneProduction);
                    break;
                case "booster.production.speed.fuel":
                    applyProductionSpeedBooster(GameConfig.BoosterProductionspeed(), RescueTeamStrings.str_fuelProduction);
                    break;
                case "booster.production.speed.money":
                    applyProductionSpeedBooster(GameConfig.BoosterProductionspeed(), RescueTeamStrings.str_moneyProduction);
                    break;
                case "booster.production.speed.wood":
                    applyProductionSpeedBooster(GameConfig.BoosterProductionspeed(), RescueTeamStrings.str_woodProduction);
                    break;
                case "booster.production.speed.food":
                    applyProductionSpeedBooster(GameConfig.BoosterProductionspeed(), RescueTeamStrings.str_foodProduction);
                    break;

                case "booster.gather":
                    // The gather booster collects all labeled items at once. It then keeps
                    // listening so that items labeled later are gathered too, each in a zero-delay
                    // job. The null check keeps a second start from registering a second listener.
                    if (myAddLabelActionEventListenerHolder == null)
                    {
                        gatherItems();
                        myAddLabelActionEventListenerHolder = GameContext.eventRouter.registerListener<AddLabelActionEvent>(evn =>
                        {
                            if (evn.label == RescueTeamStrings.str_gatherItem)
                            {
                                GameContext.jobProcessor.Schedule(0, () =>
                                {
                                    gatherItem(evn.entity);
                                }, "GatherItemJob");
                            }
                        });
                    }
                    break;
            }

            int buttonIndex = getBoosterButtonIndex(boosterName);
            if (buttonIndex > 0)
            {
                if (myBoosterEndJobs[buttonIndex] != null)
                {
                    GameContext.gameplayProcessor.Cancel(myBoosterEndJobs[buttonIndex]);
                    myBoosterEndJobs[buttonIndex] = null;
                }


                int boosterTime = getBoosterTimeInMilliseconds(boosterName);
                // Only "booster.gather" has a positive time in getBoosterTimeInMilliseconds, so
                // the other boosters never get an end job here.
                if (boosterTime > 0)
                {
                    myBoosterEndJobs[buttonIndex] = GameContext.gameplayProcessor.Schedule(boosterTime, () =>
                    {
                        if (myBoosterEndJobs[buttonIndex] != null)
                        {
                            GameContext.gameplayProcessor.Cancel(myBoosterEndJobs[buttonIndex]);
                            myBoosterEndJobs[buttonIndex] = null;
                        }
                        GameContext.eventRouter.fireEvent(new BoosterEvent(boosterName, false, true));
                    }, "WaitForBoosterEndJob");
                }
            }
        }

        /// <summary>
        /// Reverses onStartBooster. The speed coefficients go back to 1, the production speed goes
        /// back to 1, and the gather listener is removed. For "booster.worker.add", 1 worker is
        /// unregistered and the new count at the base is announced.
        /// </summary>
        private void onFinishBooster(Str boosterName)
        {
            switch (boosterName.String)
            {
                case "booster.worker.add":
                    UnitWorkQueue.unRegisterWorkersAmount(SystemStrings.str_worker, 1);
                    GameContext.eventRouter.fireEvent(new WorkersAmountAtBaseChangedEvent(SystemStrings.str_worker,
                            UnitWorkQueue.getWorkersAtBaseCount(SystemStrings.str_worker)));
                    break;
                case "booster.worker.speed":
                    myWorkerRunSpeedCoeff = 1f;
                    break;
                case "booster.vehicle":
                    myBulldozerRunSpeedCoeff = 1f;
                    myCraneRunSpeedCoeff = 1f;
                    myLiftCabineRunSpeedCoeff = 1f;
                    myPlaneRunSpeedCoeff = 1f;
                    myTrainRunSpeedCoeff = 1f;
                    break;
                case "booster.helicopter":
                    myHelicopterRunSpeedCoeff = 1f;
                    break;
                case "booster.boat":
                    myBoatRunSpeedCoeff = 1f;
                    break;
                case "booster.production.speed.bone":
                    applyProductionSpeedBooster(1f, RescueTeamStrings.str_boneProduction);
                    break;
                case "booster.production.speed.fuel":
                    applyProductionSpeedBooster(1f, RescueTeamStrings.str_fuelProduction);
                    break;
                case "booster.production.speed.money":
                    applyProductionSpeedBooster(1f, RescueTeamStrings.str_moneyProduction);
                    break;
                case "booster.production.speed.wood":
                    applyProductionSpeedBooster(1f, RescueTeamStrings.str_woodProduction);
                    break;
                case "booster.production.speed.food":
                    applyProductionSpeedBooster(1f, RescueTeamStrings.str_foodProduction);
                    break;
                case "booster.gather":
                    if (myAddLabelActionEventListenerHolder != null)
                    {
                        myAddLabelActionEventListenerHolder.unlisten();
                        myAddLabelActionEventListenerHolder = null;
                    }

                    break;
            }
        }

        /// <summary>
        /// Spawns a half-scale resource pickup flash on the item's layer, at the item's effect dot
        /// with a -0.001 depth offset. It starts with all HSBA channels at 0. The flash is then
        /// bound and announced with an EntityCreatedEvent.
        /// </summary>
        private void createFlashOverResource(ForwardingEntity entity)
        {
            ForwardingEntity effectFlashEntity = GameContext.gameObjectDescriptorManager.createAndBindEntity(str_effectResPickupName, false);
            MeshAnimator meshAnimator = effectFlashEntity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index).Animator();

            meshAnimator.rendererHolder.setHSBA(new Vector4(0, 0, 0, 0));
            meshAnimator.rendererHolder.updateShader();

            ObjectTransform effectInGameObjectTransformData = effectFlashEntity.GetComponent<ObjectTransform>(ObjectTransform.index);
            ObjectTransform gameObjectTransformData = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            effectInGameObjectTransformData.SetLayer(gameObjectTransformData.GetLayer());
            UnitsManager.placeEntityAtDot(effectFlashEntity, str_effectDotName, entity, false, 0f, 0f, -0.001f);
            effectInGameObjectTransformData.SetScale(0.5f, 0.5f);
            GameContext.gameObjectDescriptorManager.bindEntity(effectFlashEntity, null, true);
            GameContext.eventRouter.fireEvent(new EntityCreatedEvent(effectFlashEntity, null));
        }

        /// <summary>
        /// Gathers every entity that currently has the gather label, taking them from last to
        /// first.
        /// </summary>
        private void gatherItems()
        {
            List<ForwardingEntity> gatherItems = LabelComponent.GetLabeledEntities(RescueTeamStrings.str_gatherItem);
            for (int i = gatherItems.Count - 1; i >= 0; i--)
            {
                gatherItem(gatherItems[i]);
            }
        }

        /// <summary>
        /// Does nothing for entities without EntityBindings. Otherwise, queued work on the item is
        /// cancelled, its work-completed actions run, and then its returned-to-base actions run
        /// after a pickup flash. When those actions change variables, a ResourcesAddedEvent is
        /// fired from the first worker base's position.
        /// </summary>
        private void gatherItem(ForwardingEntity entity)
        {
            EntityBindings gameObjectDescriptorComponent = entity.GetComponent<EntityBindings>(EntityBindings.index);
            if (gameObjectDescriptorComponent != null)
            {
                FeatureBase feature = gameObjectDescriptorComponent.myGameObjectDescriptor.getFeature(SystemStrings.str_queueForWork);
                if (feature != null &&
                        feature.getActionByType(SystemStrings.str_queueForWork) is QueueForWorkAction)
                {
                    UnitWorkQueue.tryCancelWorkOnItem(entity);
                }

                feature = gameObjectDescriptorComponent.myGameObjectDescriptor.getFeature(SystemStrings.str_workCompleted);
                if (feature != null)
                {
                    feature.doActions(entity, null);
                }

                feature = gameObjectDescriptorComponent.myGameObjectDescriptor.getFeature(SystemStrings.str_returnedToBase);
                if (feature != null)
                {
                    createFlashOverResource(entity);

                    feature.doActions(entity, null);
                    ActionBase changeActionBase = feature.getActionByType(SystemStrings.str_changeVariables);
                    if (changeActionBase != null)
                    {
                        List<CalcVarBase> changeValues = ((ChangeVariablesAction) changeActionBase).myVariables;
                        if (changeValues.Count > 0)
                        {
                            List<WorkerBaseFeature> workerBaseAll = UnitWorkQueue.getWorkerBases(SystemStrings.str_worker);
                            if (workerBaseAll != null && workerBaseAll.Count > 0)
                            {
                                Vector3 shadowPosition = workerBaseAll[0].myWorkerBaseEntity.GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject().transform.position;
                                GameContext.eventRouter.fireEvent(new ResourcesAddedEvent(changeValues, shadowPosition));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live sorted list, not a copy.
        /// </summary>
        public List<BoosterTimePair> getBoosterNamesAndTimes()
        {
            return myBoosterNamesAndTimes;
        }
        /// <summary>
        /// Button indexes are 1-based and 0 means "not found". For example, with the list [a, b],
        /// "b" gives 2 and an absent name gives 0.
        /// </summary>
        public int getBoosterButtonIndex(Str boosterName)
        {
            for (int i = 0; i < myBoosterNamesAndTimes.Count; i ++)
            {
                if (myBoosterNamesAndTimes[i].boosterName == boosterName)
                {
                    return i + 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Only the gather booster is timed, using GameConfig.BoosterGatherTime. Every other name
        /// returns 0, which onStartBooster treats as having no end job.
        /// </summary>
        public int getBoosterTimeInMilliseconds(Str boosterName)
        {
            if (boosterName.String == "booster.gather")
            {
                return GameConfig.BoosterGatherTime;
            }

            return 0;
        }

        private static readonly Str str_effectResPickupName = Str.create("effectrespickup");
        private static readonly Str str_effectDotName = Str.create("effectdot");

        /// <summary>
        /// Scans every entity on every layer. Entities whose actor work changes the mesh are
        /// switched to "work2". The first menu feature whose exact type is ActorWorkFeature is
        /// checked the same way, and if it creates objects its animator is swapped for a new
        /// "forge" one. Spawn and production actions tied to the expected dots are run at once. The
        /// method returns true if anything changed.
        /// </summary>
        public override bool upgradeAllBuildings()
        {
            bool result = false;

            for (int layer = 0; layer < GameSettings.LayersNumber(); ++layer)
            {
                IIndexedCollection<ForwardingEntity> entities = getEntities(layer);
                for (int index = 0; index < entities.size(); ++index)
                {
                    ForwardingEntity entity = entities.get(index);

                    MeshAnimationComponent transformMeshComponent = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
                    MeshAnimator meshAnimator = transformMeshComponent.Animator();

                    GameObjectDescriptor gameObjectDescriptor = GameContext.gameObjectDescriptorManager.getGameObjectDescriptor(entity);

                    if (gameObjectDescriptor != null)
                    {
                        ActorWorkFeature actorWorkFeature = (ActorWorkFeature) gameObjectDescriptor.getFeature(SystemStrings.str_actorWork);

                        if (actorWorkFeature != null && actorWorkFeature.getActionBeforeWorkTargetByType(SystemStrings.str_changeMeshAnimator) != null)
                        {
                            meshAnimator.setSequence(Str.create("work2"));
                            result = true;
                        }

                        FeaturesMenuFeature featuresMenuFeature = (FeaturesMenuFeature) gameObjectDescriptor.getFeature(SystemStrings.str_featuresMenu);
                        if (featuresMenuFeature != null)
                        {
                            var featuresMenu = featuresMenuFeature.getFeaturesInMenu();
                            ActorWorkFeature foundActorWorkFeature = null;
                            for (int i = 0; i < featuresMenu.size(); ++i)
                            {
                                // The check compares the exact type, so subclasses of
                                // ActorWorkFeature in the menu are not matched.
                                if (featuresMenu.get(i).GetType() == typeof(ActorWorkFeature))
                                {
                                    foundActorWorkFeature = (ActorWorkFeature) featuresMenu.get(i);
                                    break;
                                }
                            }

                            if (foundActorWorkFeature != null)
                            {
                                if (foundActorWorkFeature.getActionBeforeWorkTargetByType(SystemStrings.str_changeMeshAnimator) != null)
                                {
                                    meshAnimator.setSequence(Str.create("work2"));
                                    result = true;
                                }

                                if (foundActorWorkFeature.getActionBeforeWorkTargetByType(SystemStrings.str_createObject) != null)
                                {
                                    Vector3 position = meshAnimator.transform.position;
                                    meshAnimator.setActive(false);
                                    // The old animator is only deactivated. The new "forge"
                                    // animator takes its world position, and the entity's renderer
                                    // component is pointed at the new animator's renderer.
                                    meshAnimator = (MeshAnimator) AnimatorRegistry.createFromResource(Str.create("forge"));
                                    meshAnimator.setSequence(Str.create("work2"));
                                    meshAnimator.transform.position = position;
                                    result = true;

                                    entity.GetComponent<RendererComponent>(RendererComponent.index).rendererHolder = meshAnimator.rendererHolder;
                                }
                            }
                        }

                        FeatureBase produceFeature = gameObjectDescriptor.getFeature(SystemStrings.str_ownerspawn);
                        if (produceFeature != null)
                        {
                            CreateObjectAction produceAction = produceFeature.getActionByType(SystemStrings.str_createObject) as CreateObjectAction;
                            if (produceAction != null && produceAction.getDot() == SystemStrings.str_spawn_character)
                            {
                                produceAction.process(produceFeature, entity, () => { });
                                result = true;

                            }
                        }

                        produceFeature = gameObjectDescriptor.getFeature(SystemStrings.str_itemProduction);
                        if (produceFeature != null)
                        {
                            CreateObjectAction produceAction = produceFeature.getActionByType(SystemStrings.str_createObject) as CreateObjectAction;
                            if (produceAction != null && produceAction.getDot() == SystemStrings.str_spawn_item)
                            {
                                produceAction.process(produceFeature, entity, () => { });
                                result = true;

                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// For the fire time keys, once shop item 4 is owned, the stored value is scaled and
        /// truncated toward zero. For example, "100" with a coefficient of 0.75 gives "75". An
        /// empty stored value falls through to the unscaled base value.
        /// </summary>
        public override Str getLevelString(Str levelString)
        {
            if (RescueTeamLogicHelper.isShopItemPurchased(4) && fireNames.Contains(levelString))
            {
                Str result = base.getLevelString(levelString);
                if (!Str.isNullOrEmpty(result))
                {
                    return Str.create(((int) (NIMathUtils.ParseToInt(result.String) * GameConfig.ShopItem4Coeff)).ToString());
                }
            }

            return base.getLevelString(levelString);
        }
    }
}
