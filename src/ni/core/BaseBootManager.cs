/*
 * Starts the game and keeps it running as the base Unity component that subclasses extend. Start
 * registers shortcuts and entity-event listeners, then fills an ordered list of loading jobs and
 * hands them to the job processor in that order. These jobs include the lowercase start(), entity
 * systems, registries, the data model and window setup. Each frame, Update turns a frame count
 * into an FPS figure, advances a chain of up to four timed splash screens before loading the start
 * level, and ticks the shared managers. The remaining methods chain briefing, comics and dialog
 * callbacks around level loads, and place and animate an indicator part above entities.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using App;
using Audio;
using CameraEffects;
using Collections;
using Editor;
using EditorEvents;
using EditorEvents2;
using Tweening;
using ni.animation;
using ni.camera;
using ni.events;
using ni.game.achievements;
using ni.game.based;
using ni.game.based.text;
using ni.game.briefings;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.workqueue;
using ni.game.spots;
using ni.manuscript;
using ni.manuscript.expressions.functions;
using ni.serialization;
using ni.ui;
using ni.utils;
using ni.utils.debug;
using ni.utils.log.ui;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

namespace ni.core
{
    /// <summary>
    /// Subclasses must supply the data model, the level object type and the pause menu, and may
    /// override the optional hooks and source-constant getters.
    /// </summary>
    public abstract class BaseBootManager : MonoBehaviour
    {
        /// <summary>
        /// Frames counted since the last FPS sample; Update resets it each time a sample is taken.
        /// </summary>
        public static int Frames = 0;
        /// <summary>
        /// Seconds between FPS samples; Update adds it to the current real time to get
        /// FutureInterval.
        /// </summary>
        private static float UpdateInterval = 1f;
        /// <summary>
        /// Static, so only the first start() call in the process runs the single-instance check,
        /// even if another boot manager is created later.
        /// </summary>
        private static bool myMutexWasTested = false;
        
        /// <summary>
        /// World-space screen corners last seen by Update, which compares them against fresh values
        /// each frame to detect resolution or camera changes.
        /// </summary>
        private Vector3 myRightTopPoint;
        private Vector3 myLeftBottomPoint;
        /// <summary>
        /// Milliseconds left on each splash screen; Update subtracts deltaTime * 1000 from the
        /// first positive one, and each initSplash step zeroes the previous timer so control moves
        /// on.
        /// </summary>
        private float splashTimer = 0;
        private float splashTimer2 = 0;
        private float splashTimer3 = 0;
        private float splashTimer4 = 0;
        /// <summary>
        /// Set to 90% of the current splash timeout, so a click only skips a splash once at least
        /// 10% of its time has passed; with a 3000 ms timeout it is 2700.
        /// </summary>
        private float splashTimerMin = 0;
        private Dialog myCurrentDialog;
        private Comics myCurrentComics;
        /// <summary>
        /// Holds the named mutex created in start() so the process keeps owning it while running.
        /// </summary>
        private Mutex myMutex = null;

        public static readonly Str str_DataWindows_debugMap = Str.create("Data/Windows/debugMap");
        public static readonly Str str_DataWindows_map = Str.create("Data/Windows/map");
        public static readonly Str str_DataWindows_mapExtra = Str.create("Data/Windows/mapExtra");
        public static readonly Str str_DataWindows_options = Str.create("Data/Windows/options");
        protected static readonly Str str_DataWindows_DialogScreen = Str.create("Data/Windows/DialogScreen");
        /// <summary>
        /// Localization key whose text is used as a format string, with the profile's player name
        /// passed as the first argument.
        /// </summary>
        private static readonly Str PROFILE_ERROR = Str.create("%PROFILE_ERROR%");
        private static readonly Str str_AppFPS = Str.create("app.fps");
        private static readonly Str strShortcutAppCameraFilter = Str.create("app.camera.filter");
        private static readonly Str str_logsShowInExplorer = Str.create("logs.show.in.explorer");
        /// <summary>
        /// Tracked by the camera filter shortcut; each press flips it and either reapplies
        /// saturation or removes the filter.
        /// </summary>
        private static bool myCameraFilterOn = true;
        /// <summary>
        /// Set by showPreloader and cleared by hidePreloader; showPreloader checks it before
        /// activating the loading text.
        /// </summary>
        private static bool showText = true;

        private readonly FlyingResourcesManager myFlyingResourcesManager = new FlyingResourcesManager();
        
        /// <summary>
        /// Last measured frames per second, written by Update once per UpdateInterval.
        /// </summary>
        public static float Fps;
        private static float LastInterval = 0;

        /// <summary>
        /// Real time after which Update takes the next FPS sample.
        /// </summary>
        public static float FutureInterval;
        private static DebugStats myDebugStats;
        private static BuildVersionStats myBuildVersionStats;
        
        /// <summary>
        /// Path prefix for level files; getFilePathForLevel appends a zero-padded level number to
        /// it.
        /// </summary>
        public static readonly string levelsFolder = "Data/Levels/level";
        public static bool LowFPSDetected = false;
        
        /// <summary>
        /// Loading steps run in insertion order; Start queues them all with the job processor at
        /// its very end, so later steps may rely on earlier ones.
        /// </summary>
        readonly List<VoidAction> myLoadingJobs = new List<VoidAction>(100);
        /// <summary>
        /// Scene object that receives entity hover, show/hide and check-mark events and adds or
        /// removes hover selectors in response.
        /// </summary>
        private BaseObject myLandingPlace;
        /// <summary>
        /// Static and persistent, so one loading label is created once and reused by every
        /// showPreloader call.
        /// </summary>
        private static TextObjectTMP myLoadingText;
        /// <summary>
        /// Completion callback stored by loadAndRunBriefing when a briefing window is opened; it is
        /// exposed through getBriefingCompletedDelegate and is not called by loadAndRunBriefing in
        /// that case.
        /// </summary>
        protected VoidAction myBriefingCompletedDelegate;
        /// <summary>
        /// Built lazily by getGameDataModel; stays null until the first call or until
        /// prepareGameResourcesInformation runs.
        /// </summary>
        private DataModel myDataModel;
        /// <summary>
        /// Gates the splash timer handling in Update.
        /// </summary>
        private bool myCheckSplashes = true;
        
        /// <summary>
        /// Shared action instances that processAfterword uses to dim all objects while an afterword
        /// dialog runs and to restore them afterwards.
        /// </summary>
        private static readonly DarkenAllObjects darkenAllObjects = new DarkenAllObjects();
        private static readonly RemoveDarkenAllObjects removeDarkenAllObjects = new RemoveDarkenAllObjects();

        protected BaseBootManager()
        {
        }

       /// <summary>
       /// Only jobs added before the scheduling loop at the end of Start are queued by it; a job
       /// added later is stored but is not scheduled there.
       /// </summary>
       public void addLoadingJob(VoidAction jobDelegate)
        {
            myLoadingJobs.Add(jobDelegate);
        }

        /// <summary>
        /// Win32 functions used by setWindowTitle to find the game window by its title and rename
        /// it.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool SetWindowText(IntPtr hwnd,String lpString);
        
        [DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string className, string windowName);
        
        /// <summary>
        /// Main initialization, run as a loading job after the landing place and preloader job. It
        /// registers application attributes, the work queue, the event system and the level, locale
        /// and scene listeners, then logs system info. An early return on a duplicate instance
        /// skips everything after the mutex check.
        /// </summary>
        void start()
        {
            GameContext.initAppAttributes();
            
            UnitWorkQueue.init();
            
            myRightTopPoint = CameraUtils.getRightTopPoint();
            myLeftBottomPoint = CameraUtils.getLeftBottomPoint();

            // Outside debug mode, the first boot creates a named mutex with initial ownership; if
            // createdNew is false, another process already owns that name and this one quits.
            if (!myMutexWasTested && !GameSettings.DebugMode())
            {
                bool createdNew;
                // The name is the source folder text followed by the user name; when SourceFolder
                // is null, the ?. yields null, and concatenation treats it as empty, so the name
                // becomes just the user name.
                myMutex = new Mutex(true, GameSettings.SourceFolder?.ToString() + Environment.UserName, out createdNew);
                if (!createdNew) {
                    quit();
                    return;
                }    
            }
            // Set even when the check was skipped in debug mode, so no later start() call runs it.
            myMutexWasTested = true;

            GameContext.getLogger(LogLevel.core)?.log("blue", "BaseBootManager.Awake");
            
            // A UI event system with the standalone input module is created under this object, so
            // it follows the boot manager's lifetime in the hierarchy.
            var eventSystem = new GameObject("EventSystem");
            eventSystem.transform.parent = transform;
            eventSystem.AddComponent<UnityEngine.EventSystems.EventSystem>();
            eventSystem.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>();
            eventSystem.AddComponent<UnityEngine.EventSystems.BaseInput>();
            
            var myBootMgrAnchor = new GameObject("BootManager");
            myBootMgrAnchor.transform.SetParent(transform);
                
            // Reflection lookup by full type name; a null result only logs an error, and loading
            // continues.
            if (Type.GetType("ni.utils.log.ui.NILoggerAppWindow") == null) {
                GameContext.getLogger(LogLevel.core)?.logError("red", "Console class cannot be found");
            }

            // Applies localized company and product names at once when a locale already exists;
            // the listener below refreshes them whenever a locale finishes loading.
            if (GameContext.locale != null)
            {
                GameContext.COMPANY_NAME = GameContext.locale.LocalizeKey(SystemStrings.str_companyNameKey);
                GameContext.PRODUCT_NAME = GameContext.locale.LocalizeKey(SystemStrings.str_productNameKey);
            }

            LocaleLoadedEvent.addListener((evt) =>
            {
                GameContext.COMPANY_NAME     = GameContext.locale.LocalizeKey(SystemStrings.str_companyNameKey);
                GameContext.PRODUCT_NAME     = GameContext.locale.LocalizeKey(SystemStrings.str_productNameKey);

            });
            
            // On level unload, achievements and the profile are saved first, then scripts and
            // gameplay tweens are cleared, and any running dialog is cancelled and finished, so
            // nothing from the old level keeps running.
            GameContext.eventRouter.registerListener<LevelUnLoadedEvent>((evt) =>
            {
                AchieveManager.save("achieve");
                GameContext.userProfile.save(false);
                ManuscriptEngine.removeAll();
                TweenManager.destroyGameplayTweens();
                if (myCurrentDialog != null)
                {
                    myCurrentDialog.cancelJob();
                    myCurrentDialog.finish();
                    myCurrentDialog = null;
                }
            });
                
            GameContext.eventRouter.registerListener<SceneLoadedEvent>((evt) =>
            {
                GameContext.cursorManager.refresh();
            });
            
            reportSystemInfo();
        }

        /// <summary>
        /// Adds the hover outline unless the entity is already marked in the unit work queue or is
        /// still under construction.
        /// </summary>
        private void processEnterHover(ForwardingEntity entity)
        {
            if (!UnitWorkQueue.isEntityMarked(entity) && !EntityUtils.isUnderConstruction(entity))
            {
                ObjectSelector.addObjectSelector(SystemStrings.str_ObjectSelectorHover, entity, null);
            }

        }

        private void processLeaveHover(ForwardingEntity entity)
        {
            removeHoverSelector(entity);
        }

        /// <summary>
        /// Public, so callers outside hover handling can also drop an entity's hover selector.
        /// </summary>
        public void removeHoverSelector(ForwardingEntity entity)
        {
            ObjectSelector.removeObjectSelector(SystemStrings.str_ObjectSelectorHover, entity);
        }

        /// <summary>
        /// Writes the build version and Unity SystemInfo hardware and OS details to the core
        /// logger, framed by separator lines; it does nothing when getLogger returns null.
        /// </summary>
        public static void reportSystemInfo()
        {
            GameContext.getLogger(LogLevel.core)?.log("blue", "************************");
            GameContext.getLogger(LogLevel.core)?.log("blue", "build.version: " + GameContext.buildVersion);
            GameContext.getLogger(LogLevel.core)?.log("blue", "************************");
            GameContext.getLogger(LogLevel.core)?.log("blue", "System Info");
            GameContext.getLogger(LogLevel.core)?.log("blue", "deviceUniqueIdentifier = " + SystemInfo.deviceUniqueIdentifier);
            GameContext.getLogger(LogLevel.core)?.log("blue", "deviceName = " + SystemInfo.deviceName);
            GameContext.getLogger(LogLevel.core)?.log("blue", "deviceModel = " + SystemInfo.deviceModel);
            GameContext.getLogger(LogLevel.core)?.log("blue", "deviceType = " + SystemInfo.deviceType.ToString());
            GameContext.getLogger(LogLevel.core)?.log("blue", "graphicsDeviceVendor = " + SystemInfo.graphicsDeviceVendor);
            GameContext.getLogger(LogLevel.core)?.log("blue", "graphicsDeviceName = " + SystemInfo.graphicsDeviceName);
            GameContext.getLogger(LogLevel.core)?.log("blue", "graphicsDeviceType = " + SystemInfo.graphicsDeviceType.ToString());
            GameContext.getLogger(LogLevel.core)?.log("blue", "graphicsDeviceVersion = " + SystemInfo.graphicsDeviceVersion);
            GameContext.getLogger(LogLevel.core)?.log("blue", "graphicsMemorySize = " + SystemInfo.graphicsMemorySize.ToString());
            GameContext.getLogger(LogLevel.core)?.log("blue", "graphicsShaderLevel = " + SystemInfo.graphicsShaderLevel.ToString());
            GameContext.getLogger(LogLevel.core)?.log("blue", "graphicsMultiThreaded = " + SystemInfo.graphicsMultiThreaded.ToString());
            GameContext.getLogger(LogLevel.core)?.log("blue", "maxTextureSize = " + SystemInfo.maxTextureSize.ToString());
            GameContext.getLogger(LogLevel.core)?.log("blue", "operatingSystemFamily = " + SystemInfo.operatingSystemFamily.ToString());
            GameContext.getLogger(LogLevel.core)?.log("blue", "operatingSystem = " + SystemInfo.operatingSystem);
            GameContext.getLogger(LogLevel.core)?.log("blue", "processorType = " + SystemInfo.processorType);
            GameContext.getLogger(LogLevel.core)?.log("blue", "processorCount = " + SystemInfo.processorCount.ToString());
            GameContext.getLogger(LogLevel.core)?.log("blue", "processorFrequency = " + SystemInfo.processorFrequency.ToString());
            GameContext.getLogger(LogLevel.core)?.log("blue", "systemMemorySize = " + SystemInfo.systemMemorySize.ToString());
            GameContext.getLogger(LogLevel.core)?.log("blue", "************************");
        }

        /// <summary>
        /// With no players, opens the create-player window after a 100 ms delay. Otherwise it
        /// selects playerIndex and calls complete. If loading that player throws LoadException, an
        /// info window names the player, the player is deleted, and closing the window retries with
        /// index 0. Example: players A and B, B corrupt, index 1 shows the error, removes B, then
        /// selects A.
        /// </summary>
        public static void tryToChangePlayer(int playerIndex, ActionCallback complete = null)
        {
            if(GameContext.userProfile.getPlayersCount() == 0) {
                GameContext.jobProcessor.Schedule(100, delegate
                {
                    GameContext.windowManager.openWindowWithFog<CreatePlayerWindow>(GameSettings.CreatePlayerWindowPath0, WindowType.System, null);
                }, "OpenCreatePlayerWindowJob");
                
            } else {
                try {
                    GameContext.userProfile.setCurrentPlayer(playerIndex);
                    if(complete != null) {
                        complete();
                    }
                } catch(LoadException) {
                    GameContext.jobProcessor.Schedule(0, delegate
                    {
                        InfoWindow infoWindow = GameContext.windowManager.openWindowWithFog<InfoWindow>(GameSettings.InfoWindowPath(), WindowType.System, null);
                        infoWindow.setInfoText(String.Format(GameContext.locale.LocalizeKey(PROFILE_ERROR), GameContext.userProfile.getPlayerName(playerIndex)));
                        GameContext.userProfile.deletePlayer(playerIndex);
                        infoWindow.setClosedDelegate(() => {
                            tryToChangePlayer(0);
                        });
                    }, "OpenCreatePlayerWindowJob");
                }
            }
        }


        /// <summary>
        /// Kills the process only outside the editor; in the editor nothing happens, so callers
        /// continue past the call.
        /// </summary>
        public static void quit() {
            if(!Application.isEditor) {
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            } 
        }
        
        public virtual void onSetupEnumerations() {
        }
        /// <summary>
        /// Only acts on Windows; FindWindow matches by the current title, so oldTitle must equal
        /// the title the window shows at that moment.
        /// </summary>
        public static void setWindowTitle(string oldTitle, string newTitle)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) SetWindowText(FindWindow(null, oldTitle), newTitle);
        }
        
        /// <summary>
        /// Hook that runs as a loading job right after start(), before the entity systems are
        /// added.
        /// </summary>
        protected virtual void onStartBeginProcess() {
            
        }

        /// <summary>
        /// Hook called directly from Start after all standard jobs are listed but before they are
        /// scheduled, so jobs it adds with addLoadingJob still get queued.
        /// </summary>
        protected virtual void onStartEndProcess()
        {
            
        }
        
        public virtual void addGlobalResource() {
        }

        /// <summary>
        /// Throws unless a subclass overrides it.
        /// </summary>
        public virtual Type getTutorialWindowClass() {
            throw new LoadException("Please, override this method to provide right type.");
        }

        /// <summary>
        /// Unity entry point. Shortcuts, locale loading, the landing place and the event listeners
        /// are set up right away, while the heavier setup is deferred to the loading jobs queued at
        /// the end.
        /// </summary>
        void Start()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutAppCameraFilter, () =>
            {
                // The filter state is kept in a static field, so the shortcut toggles the same
                // state for every boot manager instance.
                myCameraFilterOn = !myCameraFilterOn;
                if (myCameraFilterOn) {
                    CameraUtils.setMainCameraSaturation(GameSettings.MainCameraSaturation);
                } else {
                    if (GameContext.hasCamera()) {
                        var cameraFilter = GameContext.getCamera().GetComponent<HsbaEffect>();
                        if(cameraFilter != null) {
                            BaseObject.destroy(cameraFilter, 0);
                        }
                    }
                }
            }, () => true);
            
            // The FPS shortcut is only registered when the cheat setting is on; each press adds an
            // FpsStats component to the camera or destroys the existing one.
            if (GameSettings.EnableFpsCheat) {
                GameContext.shortcutManager.registerShortcutAction(str_AppFPS, () =>
                {
                    FpsStats myFpsMeter = GameContext.getCamera().GetComponent<FpsStats>();
                    if (myFpsMeter == null) {
                        ComponentUtils.addComponent<FpsStats>(GameContext.getCamera());
                    } else {
                        BaseObject.destroy(myFpsMeter, 0);
                    }
                }, () => true);
            }
            
            // Opening the log folder is registered in every build, but the action only does
            // something in debug mode.
            GameContext.shortcutManager.registerShortcutAction(str_logsShowInExplorer, () =>
            {
                if (GameSettings.DebugMode()) {
                    FileExplorerLauncher.openFile(NILoggerAppWindow.getOrCreateLogsDir());
                }
            }, () => true);
                

            // The locale is loaded before any job runs, so localization calls in start() and the
            // window title job have strings to work with.
            GameContext.locale.LoadLocale(GameSettings.Locale());
            // The background is forced to opaque black; the color read from the camera is replaced
            // entirely.
            Color c = GameContext.getCamera().backgroundColor;
            c = Color.black;
            c.a = 1;
            GameContext.getCamera().backgroundColor = c;

            myLandingPlace = BaseObject.createObject<BaseObject>();
            myLandingPlace.listenEvents<EntityHoverEnterEvent>(evt =>
            {
                processEnterHover(evt.entity);
            });
            myLandingPlace.listenEvents<EntityHoverLeaveEvent>(evt =>
            {
                processLeaveHover(evt.entity);
            });            
            // Any generic entity event, hiding an entity, or a check mark also removes the hover
            // selector, so hover outlines do not linger on changed or hidden objects.
            myLandingPlace.listenEvents<EntityEvent>(evt =>
            {
                processLeaveHover((ForwardingEntity)evt.myEntity);
            });
            myLandingPlace.listenEvents<EntityShowHideEvent>(evt =>
            {
                if (!evt.myIsShow) {
                    processLeaveHover((ForwardingEntity)evt.myEntity.Unwrap());
                }
            });
            myLandingPlace.listenEvents<CheckMarkEvent>(evt =>
            {
                processLeaveHover(evt.targetEntity);
            });
            
            
            // The first job puts the landing place into the game context and shows the loading
            // text before the other jobs run.
            addLoadingJob(delegate
            {
                GameContext.addObject(myLandingPlace);
                showPreloader();
            });
            
            
            // Fixes this thread's culture to en-US, so number formatting and parsing use a dot as
            // the decimal separator, e.g. 1.5 rather than 1,5.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-us");

            addLoadingJob(delegate
            {
                start();
            });

            addLoadingJob(delegate
            {
                onStartBeginProcess();
            });
            
            // The core entity systems are added here; ObjectUpdateSystem and AnimationSystem
            // follow later, after the registries and configs are loaded.
            addLoadingJob(delegate
            {
                // создаем системы
                GameContext.entityEngine.addSystem(new CameraOrientationSystem());
                GameContext.entityEngine.addSystem(new PositionUpdateSystem());
                GameContext.entityEngine.addSystem(new BrainSystem());
                GameContext.entityEngine.addSystem(new CheckpointFollowSystem());
            });

            addLoadingJob(delegate
            {
                ObjectTransform.LoadTransformRegistry();
            });
            addLoadingJob(delegate
            {
                ObjectSelector.loadRegistry();

            });

            addLoadingJob(delegate
            {
                DotComponent.LoadConfig();
            });
            addLoadingJob(delegate
            {
                ShopManager.loadShopData();
            });
            // The FPS counters restart here, so the first sample measures frames after loading
            // rather than during it; this job also registers this object as the context's boot
            // manager.
            addLoadingJob(delegate
            {
                GameContext.entityEngine.addSystem(new ObjectUpdateSystem());
                GameContext.entityEngine.addSystem(new AnimationSystem());
                Frames = 0;
                LastInterval = Time.realtimeSinceStartup;
                FutureInterval = LastInterval + UpdateInterval;

                GameContext.setBootManager(this);

                GameContext.getLogger(LogLevel.core)?.log("green", "BootManager Start");

                // In debug mode the FPS overlay follows the ShowFps setting and the debug managers
                // follow the EnableLogs debug config flag.
                if (GameSettings.DebugMode()) {
                    showDebugStats(GameSettings.ShowFps);
                    GameContext.setAllowDebugManagers(DebugConfig.getBool("EnableLogs"));
                }
                    
                GameContext.screenManager.ApplyScreenMode(Screen.fullScreen, false);
                
                CameraUtils.setMainCameraSaturation(GameSettings.MainCameraSaturation);
            });
            // The native window title is replaced with the localized product name, using the
            // collector's edition key when that edition is active.
            addLoadingJob(delegate
            {
                if (GameSettings.CollectorsEdition()) {
                    setWindowTitle(Application.productName, GameContext.locale.LocalizeKey(SystemStrings.str_productNameCEKey));
                } else {
                    setWindowTitle(Application.productName, GameContext.locale.LocalizeKey(SystemStrings.str_productNameKey));
                }
                
                //  clean all existing scenes
                GameContext.levelManager.unloadAllScenes();
                
            });
            addLoadingJob(delegate
            {
                ManuscriptEngine.loadEngineScripts();
            });
            
            addLoadingJob(delegate
            {
                GameContext.levelManager.createScene("MySplash");
            });

            // Forces the data model to be built and processed here, before window setup and the
            // animator registries.
            addLoadingJob(delegate
            {
                getGameDataModel();
            });

            // Starts the async and network processors, sets up the window manager, and subscribes
            // the gameplay-mode and player-change handlers.
            addLoadingJob(delegate
            {
                GameContext.asyncProcessor.Start();
                GameContext.networkProcessor.Start();
                GameContext.windowManager._sys_setup();
                GameContext.eventRouter.registerListener<ExtraLockResetEvent>(onSetGameplayModeHandler);
                GameContext.eventRouter.registerListener<PlayerChangedEvent>(onChangePlayerHandler);
            
            });
            
            
            addLoadingJob(delegate
            {
                AnimatorRegistry.loadRegistry();
            });
            addLoadingJob(delegate
            {
                AnimatorRegistry.loadObjectsData();
            });
            
            // The level object type comes from the subclass, and the level load and unload
            // handlers are registered here.
            addLoadingJob(delegate

            {
                GameContext.levelManager.setLevelObjectType(getLevelType());
                GameContext.eventRouter.registerListener<LevelLoadedEvent>(onLevelLoadedHandler);
            
                GameContext.eventRouter.registerListener<LevelUnLoadedEvent>(onLevelUnLoadedHandler);
            });
            
            addLoadingJob(delegate
            {
                GameContext.audioManager.startAllSounds();
            });
            
            // Runs directly in Start, not as a loading job, so it executes before the jobs listed
            // above are handed to the job processor.
            onStartEndProcess();
            
            // Shows the loading text while a scene load starts and hides it when the event reports
            // the load as not started.
            GameContext.eventRouter.registerListener<LoadSceneEvent>((evt) =>
            {
                if (evt.isStarted) {
                    showPreloader();
                } else {
                    hidePreloader();
                }
            });
            
            // Before saving, the current gameplay coefficients are stored in the profile under the
            // mode name plus "GameplayCoefficients", e.g. "hardGameplayCoefficients";
            // applyGameplayCoefficients reads the same key.
            GameContext.eventRouter.registerListener<GameSavingEvent>((evt) =>
            {
                Str gameplayMode = GameContext.gameMode();
                if (gameplayMode != null) {
                    JsonSerializer value = GameplayCoefficientsManager.serialize(null);
                    GameContext.userProfile._sys_setProperty(gameplayMode.String + "GameplayCoefficients", value);
                }
            });
            
            // The last job initializes the windows and the flying-resources manager once
            // everything else is in place.
            addLoadingJob(delegate
            {
                GameContext.windowManager.initialize();
                
                myFlyingResourcesManager.initialize();
            });

            DebugTools.SetupShortcutsIfReady();
            // Jobs are scheduled with zero delay in list order under the name "loading".
            for (int i = 0; i < myLoadingJobs.Count; i++)
            {
                GameContext.jobProcessor.Schedule(0, myLoadingJobs[i], "loading");
            }
        }

        /// <summary>
        /// Creates the centered loading label once, positioned at y = -2.6 and kept as a persistent
        /// object, then activates it; later calls only reactivate the existing label.
        /// </summary>
        protected virtual void showPreloader()
        {
            showText = true;
            if (myLoadingText == null)
            {
                myLoadingText = BaseObject.createObject<TextObjectTMP>();
                myLoadingText.name = "LoadingText";
                ComponentUtils.setScale(myLoadingText.getRectTransform(), 1);
                myLoadingText.setAlignment("Center");
                myLoadingText.setFontStyle(Str.create("ArialBoldYellow44_OutlineDarkRed"));
                myLoadingText.setText("%loading%", "");
                myLoadingText.setActive(false);
                GameContext.addPersistentObject(myLoadingText);
                myLoadingText.transform.localPosition = new Vector3(0, -2.6f, 0);
            }
            if (showText) {
                myLoadingText.setActive(true);
            }
        }
        /// <summary>
        /// Hides the label and clears showText.
        /// </summary>
        private void hidePreloader()
        {
            myLoadingText.setActive(false);
            showText = false;
        }

        /// <summary>
        /// Starts the level timer. Tutorial scripts are removed outside debug mode when the level
        /// was already fully completed, and in any mode when the hint checkbox flag is not set to
        /// true. Otherwise tutorial permissions are refreshed once the tutorial scripts complete.
        /// The progress bar holder is then moved to the ground layer's x and y.
        /// </summary>
        protected virtual void onLevelLoadedHandler(LevelLoadedEvent anEvent) {
            GameContext.startLevelTime();
            if((!GameSettings.DebugMode() && LogicHelper.isLevelWasCompletedFullNumber(anEvent.levelObject.getLevelNum()))
                || !GameContext.userProfile.hasFlagValue("CURRENT_HINT_CHECKBOX_STATE", true) ) {
                ManuscriptEngine.removeScriptsByType(SystemStrings.str_tutorial);
            } else {
                ManuscriptEngine.addCompletedDelegateForScriptsByType(SystemStrings.str_tutorial, delegate
                {
                    LogicHelper.setTutorialsPermissions();
                });
            }

            ProgressBarControl.setProgressBarControlsHolderPosition(
                anEvent.levelObject.GridgroundLayer.TransformDataComponent.x,
                anEvent.levelObject.GridgroundLayer.TransformDataComponent.y
            );
        }
        
        /// <summary>
        /// Clears all roles from the game object descriptors when a level unloads.
        /// </summary>
        protected virtual void onLevelUnLoadedHandler(LevelUnLoadedEvent anEvent) {
            GameContext.gameObjectDescriptorManager.removeAllRoles();
        }
                
        protected virtual void onSetGameplayModeHandler(ExtraLockResetEvent evt)
        {
            applyGameplayCoefficients();
        }
        
        /// <summary>
        /// Applies the new player's volume (1 if unset), fullscreen flag and gameplay mode, falling
        /// back to the first well name when no mode is stored, then reloads that player's gameplay
        /// coefficients.
        /// </summary>
        protected virtual void onChangePlayerHandler(PlayerChangedEvent evt)
        {
            LogicHelper.setTutorialsPermissions();
            AudioListener.volume = GameContext.userProfile.getFloat(OptionsWindow.KEY_VOLUME, 1f);
            GameContext.screenManager.ApplyScreenMode(GameContext.userProfile.hasFlagValue(OptionsWindow.KEY_FULLSCREEN));
            Str gameplayMode = GameContext.userProfile.getStringValue(SystemStrings.str_gameplayMode.String);
            if (!Str.isNullOrEmpty(gameplayMode)) {
                GameContext.setWell(gameplayMode, false);
            } else {
                GameContext.setWell(GameContext.getWellName(0), false);
            }
            
            applyGameplayCoefficients();
        }

        /// <summary>
        /// Only acts with a current player: it resets the coefficients to defaults, then overlays
        /// any saved values for the current mode; with nothing saved, the defaults stay in place.
        /// </summary>
        private void applyGameplayCoefficients()
        {
            if (GameContext.userProfile.hasCurrentPlayer()) {
                GameplayCoefficientsManager.reset();
                
                JsonSerializer gameplayCoefficientsSerializer = GameContext.userProfile.getPropertyAsJsonSerializer(GameContext.gameMode().String + "GameplayCoefficients");
                if (gameplayCoefficientsSerializer != null) {
                    GameplayCoefficientsManager.unserialize(gameplayCoefficientsSerializer);
                }
            }
        }

        /// <summary>
        /// Showing creates the DebugStats component or reuses an existing one; hiding destroys it
        /// only if one was created.
        /// </summary>
        public void showDebugStats(bool isVisible) {
            if(isVisible) {
                myDebugStats = ComponentUtils.getOrCreateComponent<DebugStats>(gameObject);
            } else {
                if(myDebugStats != null) {
                    BaseObject.destroy(myDebugStats,0);
                }
            }
        }
        
        public bool isDebugStatsShown() {
            return myDebugStats != null;
        }
        
        /// <summary>
        /// Destroys the build version overlay if the field is set, and otherwise creates it on this
        /// object.
        /// </summary>
        public void toggleShowBuildVersionStats()
        {
            if (myBuildVersionStats != null)
            {
                BaseObject.destroy(myBuildVersionStats, 0);
            }
            else
                myBuildVersionStats = ComponentUtils.getOrCreateComponent<BuildVersionStats>(gameObject);
        }

        /// <summary>
        /// Hides the loading text and starts the splash chain, which ends in loading the start
        /// level.
        /// </summary>
        protected virtual void started()
        {
            hidePreloader();
            initSplash1();
        }

        /// <summary>
        /// Reloads the current level by number, with a briefing if one applies; it does nothing
        /// when no level object exists.
        /// </summary>
        public void replayLevel()
        {
            LevelObject levelObject = LevelObject.getLevelObject();
            if (levelObject != null) {
                int levelNum = levelObject.getLevelNum();
                playLevel(levelNum.ToString());
            }
        }
        /// <summary>
        /// Loads the level numbered one above the current one, e.g. 7 becomes "8", which becomes
        /// the file path level008.
        /// </summary>
        public void playNextLevel()
        {
            LevelObject levelObject = LevelObject.getLevelObject();
            if (levelObject != null) {
                int levelNum = levelObject.getLevelNum();
                levelNum++;
                playLevel(levelNum.ToString());
            }
        }
        
        /// <summary>
        /// Pads the number to three digits: "7" gives Data/Levels/level007, "12" gives level012,
        /// and "123" or longer strings are appended unchanged.
        /// </summary>
        public static Str getFilePathForLevel(string levelNum)
        {
            Str filePath;
            if (levelNum.Length == 2) {
                filePath = Str.create(levelsFolder + "0" + levelNum);
            } else if (levelNum.Length == 1) {
                filePath = Str.create(levelsFolder + "00" + levelNum);
            } else {
                filePath = Str.create(levelsFolder + levelNum);
            }

            return filePath;
        }

        /// <summary>
        /// In debug mode with ShowComicsAndDialogs off, the level loads directly; otherwise a
        /// briefing, if one exists, runs before the load.
        /// </summary>
        public void playLevel(string levelNum) {
            if (GameSettings.DebugMode() && !DebugConfig.getBool("ShowComicsAndDialogs", true)) {
                GameContext.levelManager.loadLevelAsync(getFilePathForLevel(levelNum), 0, true, false);
            } else {
                loadAndRunBriefing(Str.create(levelNum), delegate{
                    GameContext.levelManager.loadLevelAsync(getFilePathForLevel(levelNum), 0, true, false);
                });
            }
        }
        
        public VoidAction getBriefingCompletedDelegate() {
            return myBriefingCompletedDelegate;
        }

        public void setBriefingCompletedDelegate(VoidAction briefingCompletedDelegate) {
            myBriefingCompletedDelegate = briefingCompletedDelegate;
        }

        /// <summary>
        /// The briefing name is "briefing" plus windowName, e.g. "5" gives "briefing5". If foreword
        /// comics exist under that name, the callback is stored and the briefing window is
        /// scheduled, without calling completed here; otherwise completed runs at once.
        /// </summary>
        protected void loadAndRunBriefing(Str windowName, VoidAction completed) {
            
            Str briefingName = Str.create("briefing" + windowName);
            if (Comics.getForewordComics(briefingName) != null) {
                myBriefingCompletedDelegate = completed;
            
                GameContext.jobProcessor.Schedule(0, delegate
                {
                    UIWindowBriefing.setBriefingName(briefingName);
                    GameContext.levelManager.loadWindowAsync<UIWindowBriefing>(briefingName, 0);
                }, "Load briefing : " + briefingName);
            } else {
                completed();
            }
        }

        public virtual void toggleShowUI() {
        }

        public virtual void showUI(bool isShow) {
            
        }
        
        /// <summary>
        /// Each splash step shows its image only when its setting is on and its sprite exists in
        /// Resources, and otherwise falls straight through to the next step. The timeout is in
        /// milliseconds, since Update subtracts deltaTime * 1000 from it.
        /// </summary>
        private void initSplash1()
        {
            if (GameSettings.ShowSplash1 && Resources.Load<Sprite>("Common/splash1") != null) {
                SplashWindow splashWindow = BaseObject.createObject<SplashWindow>();
                GameContext.windowManager.addWindow(splashWindow, WindowType.Form);
                
                splashWindow.showSplash("splash1");
                
                splashTimer = GameSettings.SplashTimeout();
                splashTimerMin = splashTimer * 0.9f;
            } else {
                initSplash2();
            }
        }
        
        private void initSplash2()
        {
            // Zeroing the previous timer lets Update's else-if chain reach the next timer on the
            // next frame.
            splashTimer = 0;

            if (GameSettings.ShowSplash2 && Resources.Load<Sprite>("Common/splash2") != null) {
                SplashWindow splashWindow = BaseObject.createObject<SplashWindow>();
                GameContext.windowManager.addWindow(splashWindow, WindowType.Form);
                
                splashWindow.showSplash("splash2");
                
                splashTimer2 = GameSettings.SplashTimeout();
                splashTimerMin = splashTimer2 * 0.9f;
            } else {
                initSplash3();
            }
        }
        
        private void initSplash3()
        {
            splashTimer2 = 0;

            if (GameSettings.ShowSplash3 && Resources.Load<Sprite>("Common/splash3") != null) {
                SplashWindow splashWindow = BaseObject.createObject<SplashWindow>();
                GameContext.windowManager.addWindow(splashWindow, WindowType.Form);
                
                splashWindow.showSplash("splash3");
                
                splashTimer3 = GameSettings.SplashTimeout();
                splashTimerMin = splashTimer3 * 0.9f;
            } else {
                initSplash4();
            }
        }
        
        private void initSplash4()
        {
            splashTimer3 = 0;

            if (GameSettings.ShowSplash4 && Resources.Load<Sprite>("Common/splash4") != null) {
                SplashWindow splashWindow = BaseObject.createObject<SplashWindow>();
                GameContext.windowManager.addWindow(splashWindow, WindowType.Form);
                
                splashWindow.showSplash("splash4");

                splashTimer4 = GameSettings.SplashTimeout();
                splashTimerMin = splashTimer4 * 0.9f;
            } else {
                initStartLevel();
            }
        }
        
        /// <summary>
        /// Ends the splash chain: it clears the last timer, requires a start level setting, and
        /// loads it.
        /// </summary>
        private void initStartLevel()
        {
            splashTimer4 = 0;

            Guard.NullLocalVariable(
                GameSettings.StartLevel,
                "Please, setup startLevel scene in Assets/Resources/Common/Config/dataModel.txt file"
            );
            loadStartLevel();
        }
        
        private void loadStartLevel()
        {
            // The collector's edition loads its own start level and passes 1 instead of 0 as the
            // second argument.
            if (GameSettings.CollectorsEdition()) {
                GameContext.levelManager.loadLevelOrWindow(GameSettings.StartLevelCollectorsEdition, 1);
            } else {
                GameContext.levelManager.loadLevelOrWindow(GameSettings.StartLevel, 0);
            }
        }

        /// <summary>
        /// Runs every frame: FPS sampling, triggers, the splash timers, then the shared managers in
        /// a fixed order, and finally a check for changes in screen geometry.
        /// </summary>
        public virtual void Update()
        {
	        Frames++;
            if (Time.realtimeSinceStartup > FutureInterval)
            {
                // Frames divided by the real elapsed time, e.g. 58 frames over 1.02 s gives about
                // 56.9; the counters then restart for the next interval.
                Fps = Frames / (Time.realtimeSinceStartup - LastInterval);
                Frames = 0;
                LastInterval = Time.realtimeSinceStartup;
                FutureInterval = Time.realtimeSinceStartup + UpdateInterval;
                    
                if (myDebugStats != null) {
                    myDebugStats.onFutureIntervalUpdated();
                }
            }
            Trigger.syncCheckTriggers();
            if (myCheckSplashes) {
                // Only the first positive timer is advanced each frame. A step ends when its timer
                // runs out, or on a click once the timer is below 90% of its timeout. Example:
                // with 3000 ms, a click at 2800 ms left is ignored, while a click at 2600 ms moves
                // on.
                if (splashTimer > 0) {
                    splashTimer -= Time.deltaTime * 1000;
                    if(splashTimer <= 0 ||
                        (splashTimer < splashTimerMin && GameContext.windowManager.isAnyClicked())) {
                        initSplash2();
                    }
                } else if (splashTimer2 > 0) {
                    splashTimer2 -= Time.deltaTime * 1000;
                    if(splashTimer2 <= 0 ||
                        (splashTimer2 < splashTimerMin && GameContext.windowManager.isAnyClicked())) {
                        initSplash3();
                    }
                } else if (splashTimer3 > 0) {
                    splashTimer3 -= Time.deltaTime * 1000;
                    if(splashTimer3 <= 0 ||
                        (splashTimer3 < splashTimerMin && GameContext.windowManager.isAnyClicked())) {
                        initSplash4();
                    }
                } else if (splashTimer4 > 0) {
                    splashTimer4 -= Time.deltaTime * 1000;
                    if(splashTimer4 <= 0 ||
                        (splashTimer4 < splashTimerMin && GameContext.windowManager.isAnyClicked())) {
                        initStartLevel();
                    }
                }
            }
            GameContext.updateTasks();
            FrameUpdater.update();
            GameContext.windowManager.update();
            TweenManager.update();
            ManuscriptEngine.update();
            GameContext.screenManager.CheckDisplayChanges();
            // The screen's top-right and bottom-left corners are converted to world space; if
            // either differs from last frame, the screen mode is reapplied and the new corners are
            // stored.
            Vector3 newRightTopPoint = GameContext.getCamera().ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
            Vector3 newLeftBottomPoint = GameContext.getCamera().ScreenToWorldPoint(Vector3.zero);
            if (newRightTopPoint != myRightTopPoint || newLeftBottomPoint != myLeftBottomPoint)
            {
                myRightTopPoint = newRightTopPoint;
                myLeftBottomPoint = newLeftBottomPoint;
                GameContext.screenManager.ApplyScreenMode(Screen.fullScreen, true);
            }
        }

        public void HandleException(string condition, string stackTrace, LogType type) {

        }
        
        /// <summary>
        /// Pausing the application pauses game time.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            GameTime.SetPausedByApplicationPause(pause);
        }

        /// <summary>
        /// Losing focus pauses game time and all sounds, and regaining focus resumes both.
        /// </summary>
        void OnApplicationFocus(bool hasFocus)
        {
            GameTime.SetPausedByApplicationFocus(!hasFocus);
            GameContext.audioManager._sys_setPauseAllSounds(!hasFocus);
        }

        /// <summary>
        /// Builds the model on first use; later calls return the same instance unless
        /// prepareGameResourcesInformation runs again.
        /// </summary>
        public DataModel getGameDataModel()
        {
            if (myDataModel == null)
            {
                prepareGameResourcesInformation();
            }

            return myDataModel;
        }
        
        /// <summary>
        /// Creates the model through the subclass, loads it from files, then lets the subclass
        /// process it; calling it again replaces the stored model.
        /// </summary>
        public void prepareGameResourcesInformation() {
            myDataModel = createDataModel();
            myDataModel.loadFromFiles();
            onProcessDataModel(myDataModel);
        }

        public abstract bool openPauseMenu();
        protected abstract Type getLevelType();
    
        protected abstract DataModel createDataModel();
        protected abstract void onProcessDataModel(DataModel model);
    
        /// <summary>
        /// Outside debug mode, or in debug mode with ShowComicsAndDialogs on, a non-null comic is
        /// started and completed runs when it finishes; a final comic also destroys its frame popup
        /// first. Otherwise completed runs at once.
        /// </summary>
        protected void processComics(Comics comics, bool isFinal, VoidAction completed)
        {
            myCurrentComics = comics;
            if (!GameSettings.DebugMode() || (GameSettings.DebugMode() && DebugConfig.getBool("ShowComicsAndDialogs", true))) {
                if (myCurrentComics != null)
                    {
                        myCurrentComics.onComplete(() =>
                        {
                            if (isFinal) {
                                comics.destroyFramePopup();
                            }
                            completed();
                        });
                        myCurrentComics.start();
                    }
                    else
                        completed();
            } else {
                completed();    
            }
            
        }

        /// <summary>
        /// An unfinished previous dialog is cancelled and finished first. The new dialog gets
        /// completed as a finish delegate before it starts. In debug mode with ShowComicsAndDialogs
        /// off, it is finished at once instead of being played. A null dialog just calls completed.
        /// </summary>
        public void processDialog(Dialog dialog, VoidAction completed)
        {
            if (myCurrentDialog != null && !myCurrentDialog.myIsFinished) {
                myCurrentDialog.cancelJob();
                myCurrentDialog.finish();
                myCurrentDialog = null;
            }

            myCurrentDialog = dialog;

            if (myCurrentDialog != null)
            {
                myCurrentDialog.addFinishDelegate(() => { completed(); });
                if (!GameSettings.DebugMode() || (GameSettings.DebugMode() && DebugConfig.getBool("ShowComicsAndDialogs", true))) {
                    myCurrentDialog.resetCurrentFrame();
                    myCurrentDialog.start();    
                } else {
                    myCurrentDialog.finish();
                    myCurrentDialog = null;
                }
            } else
                completed();
        }

        /// <summary>
        /// In editor mode the comic is skipped and completed runs at once; otherwise the comic is
        /// treated as final.
        /// </summary>
        public void processComics(Comics comics, VoidAction completed)
        {
            if(GameContext.isEditorMode()) {
                completed();
                return;
            }

            processComics(comics, true, completed);
        }

        /// <summary>
        /// Foreword order: the level's comic (not final, so its popup is kept), then its dialog,
        /// then completed; in editor mode both are skipped.
        /// </summary>
        public void processForeword(Str levelName, VoidAction completed)
        {
            if(GameContext.isEditorMode()) {
                completed();
                return;
            }

            Comics comics = Comics.getForewordComics(levelName);
            Dialog dialog = Dialog.getForewordDialog(levelName);

            processComics(comics, false, delegate
            {
                processDialog(dialog,delegate
                {
                    completed();
                });
            });
        }

        /// <summary>
        /// Afterword order is the reverse: the dialog runs first, with game time paused and all
        /// objects darkened, then both are restored and the final comic plays before completed.
        /// </summary>
        public void processAfterword(Str levelName, VoidAction completed)
        {
            if(GameContext.isEditorMode()) {
                completed();
                return;
            }

            Comics comics = Comics.getAfterwordComics(levelName);
            Dialog dialog = Dialog.getAfterwordDialog(levelName);
            
            if (dialog != null) {
                GameTime.SetPausedByTutorial(true);
                darkenAllObjects.execute(null, Time.deltaTime);    
            }

            processDialog(dialog, delegate
            {
                if (dialog != null) {
                    GameTime.SetPausedByTutorial(false);
                    removeDarkenAllObjects.execute(null, Time.deltaTime);
                }

                processComics(comics, true, delegate
                {
                    completed();
                });
            });
        }

        /// <summary>
        /// The source-constant getters throw unless a subclass overrides them.
        /// </summary>
        public virtual int getIntSourceConstant(string key) {
            throw new NotImplementedException("Please, override method");
        }

        public virtual float getFloatSourceConstant(string key) {
            throw new NotImplementedException("Please, override method");
        }

        public virtual bool getBoolSourceConstant(string key) {
            throw new NotImplementedException("Please, override method");
        }
        
        public virtual Str getStrSourceConstant(string key) {
            throw new NotImplementedException("Please, override method");
        }

        /// <summary>
        /// Default work time multiplier is 1 for every entity.
        /// </summary>
        public virtual float getWorkTimeCoeff(ForwardingEntity targetEntity)
        {
            return 1;
        }
        
        static readonly Str StrWorkCompletedParticleName = Str.create("particlestar");
        public virtual Str particleTexture
        {
            get { return StrWorkCompletedParticleName; }
        }

        public virtual Str particleSequence
        {
	        get { return SystemStrings.str_idle0; }
        }
        
        /// <summary>
        /// Default cap of 5 worker icons.
        /// </summary>
        public virtual int maxWorkerIconsToShow
        {
            get { return 5; }
        }

        /// <summary>
        /// Opens the dialog screen window as a popup that uses the standard hide tween.
        /// </summary>
        public virtual BaseDialogWindow createDialogWindow()
        {
            return GameContext.windowManager.openWindow<BaseDialogWindow>(str_DataWindows_DialogScreen, WindowType.Popup, TweenFactory.BuildWindowHideTween, false);
        }

        /// <summary>
        /// Reads the current player's saved saturation, defaulting to 0. Only a non-zero value
        /// creates or reuses the HsbaEffect on the camera, sets saturation in the second component
        /// with the last component at 1, and refreshes the shader.
        /// </summary>
        public static void loadCameraFilterIfNecessary() {
            if (GameContext.hasCamera()) {
                var saturation = GameContext.userProfile.getFloat(GameContext.userProfile.getCurrentPlayerId(), "HSBA.saturation", 0);
                if (NIMathUtils.notZero(saturation)) {
                    var cameraFilter = ComponentUtils.getOrCreateComponent<HsbaEffect>(GameContext.getCamera().gameObject); 
                    cameraFilter._HSLAAdjust = new Vector4(0, saturation , 0, 1);
                    cameraFilter.enabled = true;
                    cameraFilter.updateShader();
                }
            }
        }
        
        public static void bindHandler(ForwardingEntity entity)
        {
            arrangeIndicators(entity);
            
        }
        
        /// <summary>
        /// Clears everything bindHandler and selection attached: all selectors, the left-click
        /// listener, the description text on the blackboard if one exists, and the indicator part.
        /// </summary>
        public static void unbindHandler(ForwardingEntity entity)
        {
            ObjectSelector.removeAllSelectsForEntity(entity);
            
            entity.GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject().setLBClickListener(null);
          
            var infoBlackboard = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            if (infoBlackboard != null) {
                infoBlackboard.myBlackboard.remove(SystemStrings.str_descriptionText);
            }
            
            removeIndicators(entity);
        }
        
        /// <summary>
        /// Depth layer passed to ObjectTransform.ComputeDepth when placing indicators.
        /// </summary>
        public static readonly int INDICATOR_LAYER = 25;

        /// <summary>
        /// Places the entity's indicator part. Its position comes from an "indicator" dot when one
        /// exists, and otherwise from the middle of the scaled bounding box, above its top edge.
        /// With negative x scale the min and max edges swap. Example: frame x from -2 to 3 with
        /// scale 1 gives a middle of 0.5, and with scale -1 gives -0.5.
        /// </summary>
        private static void arrangeIndicators(ForwardingEntity entity)
        {
            var entityBindings = entity.GetComponent<EntityBindings>(EntityBindings.index);
            var objectTransform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            var sceneObject = objectTransform.GetBaseObject();
            var frame = sceneObject.calculateFrameAABB();

            // рассчитаем позицию x плашек (резервируем два слота)
            float posXPlus;
            float posXMinus;
            if(objectTransform.GetScaleX()>0) {
                posXPlus = frame.min.x * objectTransform.GetScaleX();
                posXMinus = frame.max.x * objectTransform.GetScaleX();
            } else {
                posXPlus = frame.max.x * objectTransform.GetScaleX();
                posXMinus = frame.min.x * objectTransform.GetScaleX();
            }

            var indicator = sceneObject.getPart(SystemStrings.str_indicator);
            // Entities without an indicator part are left untouched.
            if(indicator == null) {
                return;
            }

            Vector3 indicatorsPosition;
            Dot indicatorDot = DotComponent.FindDotOnEntity(entity, SystemStrings.str_indicator);
            if(indicatorDot != null) {
                indicatorsPosition = new Vector3(objectTransform.GetScaleX() * indicatorDot.myPosition.x, objectTransform.GetScaleY() * indicatorDot.myPosition.y, 0);
            } else {
                indicatorsPosition = new Vector3(posXMinus - (posXMinus - posXPlus) / 2, Mathf.Abs(frame.max.y * objectTransform.GetScaleY()) + 0f, 0);
            }
            
            stabilizeIndicatorScaleAndAngle(indicator, objectTransform);
            // calculate frame after counter transforming
            var calculateFrameAABB = indicator.calculateFrameAABB();
            
            // Indicators bob unless the entity's actor-work feature reports the decor indicator
            // type.
            bool isMoving = true;
            var unitWork = entityBindings.myGameObjectDescriptor.getFeature(SystemStrings.str_actorWork);
            if (unitWork != null) {
                isMoving = unitWork.getIndicatorType() != SystemStrings.str_decor;
            }

            // The indicator's own bottom edge after counter-scaling is passed as the y corrector,
            // so the indicator sits with its base on the computed point.
            arrangeIndicator(entity, indicator, indicatorsPosition, 0, calculateFrameAABB.min.y, isMoving);
        }

        /// <summary>
        /// Divides the indicator's scale by the parent's scale so it keeps its intended size. The
        /// parent's angle is cancelled with -angle when both axes have the same sign, and with
        /// +angle when exactly one axis is mirrored.
        /// </summary>
        public static void stabilizeIndicatorScaleAndAngle(BaseObject indicator, ObjectTransform tdcParent)
        {
            bool isHMirrored = tdcParent.GetScaleX()>0;
            bool isVMirrored = tdcParent.GetScaleY()>0;
            
            // масштаб
            var scaleCoeff = getIndicatorScaleCoefficient(indicator.getName());
            indicator.transform.localScale = new Vector3(scaleCoeff / tdcParent.GetScaleX(),
                scaleCoeff /  tdcParent.GetScaleY(), 1);
            // угол
            if (isHMirrored && isVMirrored)
            {
                indicator.transform.localEulerAngles =
                    Quaternion.Euler(0, 0, -tdcParent.GetXYAngle()).eulerAngles;
            } else if (!isHMirrored && isVMirrored)
            {
                indicator.transform.localEulerAngles =
                    Quaternion.Euler(0, 0, tdcParent.GetXYAngle()).eulerAngles;
            } else if (isHMirrored && !isVMirrored)
            {
                indicator.transform.localEulerAngles =
                    Quaternion.Euler(0, 0, tdcParent.GetXYAngle()).eulerAngles;
            } else
            {
                indicator.transform.localEulerAngles =
                    Quaternion.Euler(0, 0, -tdcParent.GetXYAngle()).eulerAngles;
            }
        }

        /// <summary>
        /// Returns 1 for any indicator name, so indicators keep the parent-cancelling scale
        /// unchanged.
        /// </summary>
        private static float getIndicatorScaleCoefficient(Str indicatorName)
	    {
		    var factor = 1.0f;

		    return factor;
	    }

        /// <summary>
        /// Removes and destroys the indicator part only while it still exists and is alive.
        /// </summary>
        private static void removeIndicators(ForwardingEntity entity)
        {
            var renderObject = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index).Animator();
            var indicator = renderObject.getPart(SystemStrings.str_indicator);
            if (indicator != null && indicator.isAlive()) {
                renderObject.removePart(indicator);
                indicator.destroy();
            }
        }

        /// <summary>
        /// Sets the indicator's world position from the entity's position plus offsets rounded to
        /// two digits, with z taken from the ground layer plus the indicator layer depth. Moving
        /// indicators then loop forever: up 0.16, pause, down, pause. Each indicator gets a
        /// slightly random duration so they drift out of sync.
        /// </summary>
        private static void arrangeIndicator(ForwardingEntity entity, BaseObject indicator, Vector3 indicatorsPosition, float xCorrector, float yCorrector, bool isMoving)
        {
            var objectTransform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
	        var levelObject = LevelObject.getLevelObject();

            // так как к плашке не применяется масштаб и угол остальных объектов, придется вычислить нужное смещение самим
	        var correctorX = NIMathUtils.roundXdigits(indicatorsPosition.x + xCorrector , 2);
	        var correctorY = NIMathUtils.roundXdigits(indicatorsPosition.y -yCorrector , 2);
            
            var calculatedIndicatorZ = ObjectTransform.ComputeDepth(INDICATOR_LAYER, objectTransform.GetBaseObject().transform.position.y + correctorY); 

            indicator.transform.position = new Vector3(
                objectTransform.GetBaseObject().transform.position.x + correctorX,
                objectTransform.GetBaseObject().transform.position.y + correctorY,
                levelObject.GridgroundLayer.transform.position.z + calculatedIndicatorZ);

            if (isMoving)
            {
                // Base duration of 1.35 s, scaled by one plus a tenth of a binomial random value;
                // each pause lasts 1.1 times that, e.g. 1.485 s for 1.35 s.
                var shownltiplier = 1.35f * (1 + NIMathUtils.randomBinomial() * 0.1f);
                ITweener shown = TweenFactory.BuildParentRelativeMoveTween(indicator.transform, objectTransform.GetBaseObject().transform, 
                    new Vector2(correctorX, correctorY),
                    new Vector2(correctorX, correctorY + 0.16f), true, shownltiplier, EaseFunctions.Sin);
                ITweener hide = TweenFactory.BuildParentRelativeMoveTween(indicator.transform, objectTransform.GetBaseObject().transform, 
                    new Vector2(correctorX, correctorY + 0.16f),
                    new Vector2(correctorX, correctorY), true, shownltiplier, EaseFunctions.Sin);

                ITweener delay = new DelayTween(shownltiplier * 1.1f, 0f, null, null, true);
                TweenGroup tweenArray = new TweenGroup(new ITweener[]{shown, delay, hide, delay}, true);
                tweenArray.Play(true);
                // The tween is always started, but it is only added to the tween manager when not
                // in debug mode, or when the EnableMovingIndicators debug flag is on.
                if (!GameSettings.DebugMode() || (GameSettings.DebugMode() && DebugConfig.getBool("EnableMovingIndicators", true))) {
                    TweenManager.addTween(tweenArray);
                }

                // When the indicator is destroyed, its tween is removed from the entity's tween
                // controller under the indicator key, if the entity has a controller.
                indicator.addDestroyHandler(() => {
                    var tweenController = entity.GetComponent<TweenController>(TweenController.index);
                    tweenController?.destroyTween(SystemStrings.str_indicator);
                }, null);

                if (entity.GetComponent<TweenController>(TweenController.index) != null) {
                    entity.GetComponent<TweenController>(TweenController.index).AddTween(SystemStrings.str_indicator, tweenArray);
                }
            }
        }

        public virtual LevelInfoPopup createLevelInfoPopup()
        {
            return BaseObject.createObject<LevelInfoPopup>();
        }
        
        
        public virtual void addGameplayResources()
        {
        }

        /// <summary>
        /// Opens the options window as a system window with fog and the standard show tween.
        /// </summary>
        public virtual void openOptionsWindow()
        {
            GameContext.windowManager.openWindowWithFog<OptionsWindow>(str_DataWindows_options, WindowType.System, TweenFactory.BuildWindowShowTween);
        }
    }
}
