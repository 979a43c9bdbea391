/*
 * Debug and cheat tooling: a static class that registers shortcut actions with the game's shortcut
 * manager and provides helpers for resources, gameplay time scale, level completion, debug panels
 * and editor modes. SetupShortcutsIfReady chooses the shortcut set: the full set when debug mode
 * is on, a small set when only cheat mode is on, and none otherwise. Most shortcuts are registered
 * with a condition delegate that returns true only outside editor mode; a few return true only
 * inside it. Static fields hold the single level editor, mesh animator editor, bot player, cheat
 * menu and panels, so opening a tool replaces the previous instance. Loading a level into the
 * editor resets the old editor, deletes a temporary folder, switches modes and starts an async
 * load, and a one-shot SceneLoadedEvent listener finishes setup once the scene exists.
 */
using System.IO;
using Audio;
using Collections;
using Editor;
using EditorPanels;
using Tweening;
using ni.animation;
using ni.animation.mesh;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.logic.workqueue;
using ni.game.logic;
using ni.game.tutorial;
using ni.ui;
using ni.ui.alignment;
using ni.ui.controls;
using ni.ui.dragdrop;
using ni.ui.std;
using ni.utils.calc;
using ni.utils.debug;
using ni.utils.str;
using UnityEngine;

namespace App
{
    public static class DebugTools
    {
        /// <summary>
        /// Shortcut action names: each Register method below passes one of these to the shortcut
        /// manager as the key its callback is registered under.
        /// </summary>
        private static readonly Str strShortcutSpotVisibilityToggle = Str.create("spot.visibility.toggle");

        private static readonly Str strShortcutCheatAddResources = Str.create("cheat.addResources");

        private static readonly Str strShortcutCheatUnlockAllSpots = Str.create("cheat.unlockAllSpots");

        private static readonly Str strShortcutCheatLevelCompleted = Str.create("cheat.levelCompleted");

        private static readonly Str strShortcutGameplayTimeFaster = Str.create("gameplay.time.faster");

        private static readonly Str strShortcutGameplayTimeSlower = Str.create("gameplay.time.slower");

        private static readonly Str strShortcutGameplayTimeNormal = Str.create("gameplay.time.normal");

        private static readonly Str strShortcutCheatAddGlobalResource = Str.create("cheat.addGlobalResource");

        private static readonly Str strShortcutCheatOpenCheatWindow = Str.create("cheat.openCheatWindow");

        private static readonly Str strShortcutCheatToggleBot = Str.create("cheat.toggleBot");

        private static readonly Str strShortcutEditorOpenLevelEditor = Str.create("editor.openLevelEditor");

        private static readonly Str strShortcutEditorOpenWindowEditor = Str.create("editor.openWindowEditor");

        private static readonly Str strShortcutEditorOpenMeshAnimatorEditor = Str.create("editor.openMeshAnimatorEditor");

        /// <summary>
        /// The same Str is used both to register the window fabric and to open the window in
        /// RegisterOpenMeshAnimatorEditorShortcut, so both calls refer to one window path.
        /// </summary>
        private static readonly Str str_DataWindows_MeshAnimatorEditorWindow = Str.create("Data/Windows/MeshAnimatorEditorWindow");

        private static readonly Str str_DataWindows_CheatPropertiesWindow = Str.create("Data/Windows/CheatPropertiesWindow");

        private static readonly Str strShortcutCheatOpenResourcesBalanceWindow = Str.create("cheat.openResourcesBalanceWindow");

        private static readonly Str strShortcutCheatOpenWeatherParametersWindow = Str.create("cheat.openWeatherParametersWindow");

        private static readonly Str strShortcutCheatChangeCameraSaturation = Str.create("cheat.changeCameraSaturation");

        private static readonly Str strShortcutCheatReturnZoom = Str.create("cheat.returnZoom");

        private static readonly Str strShortcutGameplayTimeStep = Str.create("gameplay.time.step");

        private static readonly Str strShortcutCheatEmptyResources = Str.create("cheat.emptyResources");

        private static readonly Str strShortcutCheatToggleUI = Str.create("cheat.toggleUI");

        private static readonly Str strShortcutCheatToggleBorder = Str.create("cheat.toggleBorder");

        private static readonly Str strShortcutEditorUpgradeBuildings = Str.create("editor.upgradeBuildings");

        private static readonly Str strShortcutGameplayPause = Str.create("gameplay.pause");

        private static readonly Str strShortcutGameplayTimeSlow = Str.create("gameplay.time.slow");

        private static readonly Str strShortcutGameplayTimeFast = Str.create("gameplay.time.fast");

        private static readonly Str strShortcutReloadAnimators = Str.create("cheat.reloadAnimators");

        /// <summary>
        /// Last nonzero gameplay time scale seen by the time-step shortcut. It starts at 1, so
        /// stepping while already paused at 0 runs the step at normal speed.
        /// </summary>
        private static float myLastSpeed = 1f;

        /// <summary>
        /// Current level editor, or null when none is open. OpenLevelEditor replaces it, and the
        /// key-down listener and the upgrade-buildings shortcut read it.
        /// </summary>
        private static LevelEditor2 myLevelEditor;

        /// <summary>
        /// Set when the empty window scene finishes loading for the mesh animator editor shortcut,
        /// and cleared by CloseMeshAnimatorEditor.
        /// </summary>
        private static CompositeAnimatorEditor myMeshAnimatorEditor;

        /// <summary>
        /// Created once with the class; the toggle-bot shortcut calls Tick on this same instance on
        /// every press.
        /// </summary>
        private static AutoPlayer myBotPlayer = new AutoPlayer();

        /// <summary>
        /// Created on the first cheat-window press and reused afterwards; it is deactivated instead
        /// of destroyed, so later presses only reactivate and reposition it.
        /// </summary>
        private static DebugContextMenu myCheatPropertiesContextMenu;

        /// <summary>
        /// Passed as the height argument to the camera adjustment in the return-zoom shortcut.
        /// </summary>
        private const float halfScreenHeight = 5.4f;

        /// <summary>
        /// Latest panel instance. ShowResourcesBalancePanel destroys it before creating a new one,
        /// so at most one panel created here remains.
        /// </summary>
        private static ResourcesBalancePanel myResourcesBalancePanel;

        /// <summary>
        /// Latest weather panel, replaced the same way as the resources panel.
        /// </summary>
        private static WeatherParamsPanel myWeatherParamsPanel;

        /// <summary>
        /// Creates a new editor and overwrites the field without resetting any previous editor;
        /// LoadEditorLevel calls ResetEditor first. It passes its levelMode here, so aa is true for
        /// a level and false for the empty window scene.
        /// </summary>
        public static void OpenLevelEditor(bool aa)
        {
            myLevelEditor = new LevelEditor2(aa);
        }

        /// <summary>
        /// Only drops the reference; any reset has to happen before this call, as LoadEditorLevel
        /// does.
        /// </summary>
        public static void CloseLevelEditor()
        {
            myLevelEditor = null;
        }

        /// <summary>
        /// Builds the editor with a null argument. The shortcut path calls this from inside a
        /// scene-loaded listener, after the empty window scene is loaded.
        /// </summary>
        public static void OpenMeshAnimatorEditor()
        {
            myMeshAnimatorEditor = new CompositeAnimatorEditor(null);
        }

        public static void CloseMeshAnimatorEditor()
        {
            myMeshAnimatorEditor = null;
        }

        /// <summary>
        /// levelMode false makes the scene-loaded handler in LoadEditorLevel build the sample
        /// resizable window on top of the empty scene.
        /// </summary>
        public static void LoadEmptyWindowScene()
        {
            LoadEditorLevel(Str.create("Data/Windows/Empty"), false);
        }

        /// <summary>
        /// levelMode true: the level is loaded into the editor and no sample window is built.
        /// </summary>
        public static void LoadEditorLevel(Str aa)
        {
            LoadEditorLevel(aa, true);
        }

        /// <summary>
        /// Builds one 0.2 by 0.2 draggable square from the white-pixel resource and adds it as a
        /// child of return_value. The delegate s goes in the middle listener slot, which receives
        /// the drag delta as a Vector3, so the caller's delegate decides how the parent window
        /// resizes.
        /// </summary>
        private static MeshAnimator CreateResizeHandle(MeshAnimator return_value, DragDropHelper.DragDelegate s)
        {
            MeshAnimator meshAnimator = AnimatorRegistry.createFromResource<MeshAnimator>(Str.create("syswhitepixel"), false);
            meshAnimator.IgnoredChildForResize = true;

            // The renderer gets the values (0, 0, 0, 1) and updateShader is called after setRGBT.
            meshAnimator.rendererHolder.setRGBT(new Vector4(0f, 0f, 0f, 1f));
            meshAnimator.rendererHolder.updateShader();
            meshAnimator.setSequence(0, SequenceSwitchType.Normal);
            meshAnimator.IgnoredChildForResize = true;
            meshAnimator.setWindowWidth(0.2f);
            meshAnimator.setWindowHeight(0.2f);
            // A collider is added before drag-and-drop is enabled, and only the middle listener is
            // set; the first and last slots stay null.
            meshAnimator.addCollider();
            meshAnimator.enableDD(true);
            meshAnimator.setDDListeners(null, s, null);
            // Offset -0.001 in z, the same offset the checkbox and button use, while the
            // background sits at +0.1.
            return_value.addChild(meshAnimator, new Vector3(0, 0, -0.001f));

            return meshAnimator;
        }

        /// <summary>
        /// Debug mode takes precedence over cheat mode: when both are on, only the full set is
        /// registered. When neither is on, nothing is registered.
        /// </summary>
        public static void SetupShortcutsIfReady()
        {
            if (GameSettings.DebugMode())
            {
                RegisterAllShortcuts();
            }
            else if (GameSettings.CheatMode())
            {
                RegisterBasicShortcuts();
            }
        }

        /// <summary>
        /// Does nothing outside a level. Every variable in the resource group is raised by 1000;
        /// with aa true, 20 workers are also registered. In both cases the app's own
        /// addGameplayResources runs last.
        /// </summary>
        public static void AddGameplayResources(bool aa = true)
        {
            if (LevelManager.InLevel)
            {
                foreach (CalcVarBase variable in GameContext.logicManager.getVariables(SystemStrings.str_resource))
                {
                    variable.inc(1000);
                }

                if (aa)
                {
                    UnitWorkQueue.registerWorkersAmount(SystemStrings.str_worker, 20);
                    // The event carries the count read back from the work queue after
                    // registration, so listeners get the queue's current total rather than the 20
                    // that was added.
                    GameContext.eventRouter.fireEvent(new WorkersAmountAtBaseChangedEvent(SystemStrings.str_worker, UnitWorkQueue.getWorkersAtBaseCount(SystemStrings.str_worker)));
                }

                GameContext.getApp().addGameplayResources();
            }
        }

        /// <summary>
        /// The canvas is fetched or created first so the new panel can be sized to it.
        /// </summary>
        public static void ShowResourcesBalancePanel()
        {
            GameObject canvas = UIHelper.getOrCreateCanvas();
            if (myResourcesBalancePanel != null)
            {
                // Exceptions from destroying the previous panel are caught and ignored, so a new
                // panel is still created if the old one's object can't be destroyed.
                try
                {
                    BaseObject.destroy(myResourcesBalancePanel.gameObject, 0f);
                }
                catch (System.Exception)
                {
                }
            }
            // The new panel is aligned top-left and sized to the canvas rect.
            myResourcesBalancePanel = ResourcesBalancePanel.create();
            myResourcesBalancePanel.setAlignment(AlignmentStd.TopLeft);
            ComponentUtils.setSizeForParentRect(canvas, myResourcesBalancePanel.gameObject, false);
        }

        /// <summary>
        /// Same steps as ShowResourcesBalancePanel, applied to the weather parameters panel and its
        /// own field.
        /// </summary>
        public static void ShowWeatherParamsPanel()
        {
            GameObject canvas = UIHelper.getOrCreateCanvas();
            if (myWeatherParamsPanel != null)
            {
                try
                {
                    BaseObject.destroy(myWeatherParamsPanel.gameObject, 0f);
                }
                catch (System.Exception)
                {
                }
            }
            myWeatherParamsPanel = WeatherParamsPanel.create();
            myWeatherParamsPanel.setAlignment(AlignmentStd.TopLeft);
            ComponentUtils.setSizeForParentRect(canvas, myWeatherParamsPanel.gameObject, false);
        }

        /// <summary>
        /// Sets every resource-group variable to 0. Outside a level it does nothing, and it doesn't
        /// touch workers.
        /// </summary>
        public static void ClearResources()
        {
            if (LevelManager.InLevel)
            {
                foreach (CalcVarBase variable in GameContext.logicManager.getVariables(SystemStrings.str_resource))
                {
                    variable.setValue(0);
                }
            }
        }

        /// <summary>
        /// Picks the first level not yet passed, from the extra list in extra mode or the main list
        /// otherwise. It stores that level under the key gameMode + "_LAST_PLAYED_LEVEL" and writes
        /// level info for it with a third argument of 0. For example, first not-passed level 7
        /// stores 7 under that key and writes info for level 7.
        /// </summary>
        public static void CompleteCurrentLevel()
        {
            int firstNotPassedLevel;
            if (LogicHelper.isExtraMode())
            {
                firstNotPassedLevel = LogicHelper.getFirstNotPassedExtraLevel();
            }
            else
            {
                firstNotPassedLevel = LogicHelper.getFirstNotPassedLevel();
            }

            Str gameType = GameContext.gameMode();
            GameContext.userProfile.putIntValue(gameType + "_LAST_PLAYED_LEVEL", firstNotPassedLevel);
            LogicHelper.writeLevelInfoToProfile(gameType.String, firstNotPassedLevel, 0);
            // getLogger can return null, so the log line is written only when a debug logger is
            // available.
            Tweening.Logger logger = GameContext.getLogger(LogLevel.debug);
            if (logger != null)
            {
                logger.log("level completed: " + firstNotPassedLevel + ", gamemode: " + gameType);
            }
        }

        private static void ToggleUI()
        {
            GameContext.getApp().toggleShowUI();
        }

        /// <summary>
        /// The trigger event fires only when the current level object isn't already completed, so
        /// pressing the shortcut again doesn't send a second completion.
        /// </summary>
        public static void FireLevelCompletedTrigger()
        {
            if (!LevelObject.getLevelObject().isCompleted())
            {
                GameContext.eventRouter.fireEvent(new TriggerCompletedEvent("levelCompleted"));
            }
        }

        public static LevelEditor2 GetLevelEditor()
        {
            return myLevelEditor;
        }

        public static CompositeAnimatorEditor GetMeshAnimatorEditor()
        {
            return myMeshAnimatorEditor;
        }

        /// <summary>
        /// MeshAnimator subclass that, once created, sets the text of its "txt" part and attaches a
        /// listener to its "btn5" part; the listener writes an error-level log message.
        /// </summary>
        private class HelloWindow : MeshAnimator
        {
            protected override void onCreated()
            {
                base.onCreated();
                (getPart(Str.create("txt")) as TextObjectTMP).setText("Hello");
                (getPart(Str.create("btn5")) as ButtonControl).addListener(OnButtonPressed);
            }

            private void OnButtonPressed(ButtonBaseControl aa)
            {
                Debug.LogError("работает");
            }
        }

        /// <summary>
        /// Forwards to the app's prepareGameResourcesInformation.
        /// </summary>
        public static void updateGameData()
        {
            GameContext.getApp().prepareGameResourcesInformation();
        }

        /// <summary>
        /// Order matters. The SceneLoadedEvent listener is registered before the load starts so the
        /// event can't be missed. holder is declared before it is assigned so the delegate can
        /// unlisten itself. The temp folder, old editor and mode flags are all handled before
        /// loadLevelAsync is called.
        /// </summary>
        private static void LoadEditorLevel(Str str, bool levelMode)
        {
            IListenerHolder holder = null;
            holder = GameContext.eventRouter.registerListener<SceneLoadedEvent>(delegate
            {
                // Unlistening first makes the handler one-shot, so later scene loads don't run
                // editor setup again.
                holder.unlisten();
                // The editor is entered and a snapshot saved only once the scene exists. Tweens
                // and tutorial objects left from the previous scene are then removed.
                myLevelEditor.EnterEditor();
                myLevelEditor.SaveSnapshot(false);
                TweenManager.destroyTweens();
                TutorialManager.removeAllObjects(false);
                // Window mode builds a sample window: a root from "_sys_" in Window mode named
                // "qwe", a multiline background, eight resize handles, a checkbox and a button.
                // The whole window is draggable and added to the HUD.
                if (!levelMode)
                {
                    MeshAnimator meshAnimator = (MeshAnimator)AnimatorRegistry.createFromResource(Str.create("_sys_"), true);
                    meshAnimator.setSequence(meshAnimator.getDefaultSequence(), SequenceSwitchType.Normal);
                    meshAnimator.DispatchChildren = true;
                    meshAnimator.setName(Str.create("qwe"));
                    meshAnimator._sys_setMode(MeshAnimator.Mode.Window);
                    meshAnimator.transform.name = "qwe";
                    meshAnimator.NeedRepack = false;
                    MeshAnimator meshAnimatorBcg = AnimatorRegistry.createFromResource<MeshAnimator>(Str.create("messagebarbg2"));
                    // The background's UV arrays, sequence, frame and multiline info are all set
                    // before the switch to Multiline mode and the single applyModifications call.
                    meshAnimatorBcg._sys_setMultilineUVs(new float[]
                    {
                0f,
                0.5f,
                0.5f,
                1f
                    }, new float[]
                    {
                0f,
                0.42857143f,
                0.5714286f,
                1f
                    });
                    meshAnimatorBcg.setSequence(Str.create("idle0"));
                    meshAnimatorBcg.setFrame(0);
                    meshAnimatorBcg._sys_setMultilineInfo(new float[]
                    {
                0f,
                0.69f,
                0f,
                0.69f
                    }, new float[]
                    {
                0f,
                0.6f,
                0f,
                0.6f
                    });
                    meshAnimatorBcg._sys_setMode(MeshAnimator.Mode.Multiline);
                    meshAnimatorBcg.setWindowWidth(1);
                    meshAnimatorBcg.setWindowHeight(1);
                    meshAnimatorBcg.applyModifications();
                    meshAnimatorBcg.IgnoredChildForResize = true;
                    // The background sits at z +0.1 and is tied to the root through two tail
                    // layouts: SameSizeAs with TOP_LEFT, then CC with CENTER.
                    meshAnimator.addChild(meshAnimatorBcg, new Vector3(0, 0, 0.1f));
                    meshAnimator.addTailLayout(new SameSizeAs(meshAnimatorBcg, meshAnimator, Anchor.TOP_LEFT, 0, 0));
                    meshAnimator.addTailLayout(new CC(meshAnimatorBcg, meshAnimator, Anchor.CENTER, 0, 0));
                    // Handles without a position change only resize: width grows by delta.x and
                    // height shrinks by delta.y. Every handle ends with layout() and
                    // updateCollider(), so children are placed again and the collider follows the
                    // new size.
                    MeshAnimator meshAnimatorB1 = CreateResizeHandle(meshAnimator, delegate (Vector3 delta)
                    {
                        float windowWidth2 = meshAnimator.getWindowWidth();
                        meshAnimator.setWindowWidth(windowWidth2 + delta.x);
                        float windowHeight2 = meshAnimator.getWindowHeight();
                        meshAnimator.setWindowHeight(windowHeight2 - delta.y);
                        meshAnimator.layout();
                        meshAnimator.updateCollider();
                    });
                    meshAnimator.addTailLayout(new RB(meshAnimatorB1, meshAnimator, Anchor.TOP_LEFT, 0, 0));
                    MeshAnimator meshAnimatorB2 = CreateResizeHandle(meshAnimator, delegate (Vector3 delta)
                    {
                        float windowHeight = meshAnimator.getWindowHeight();
                        meshAnimator.setWindowHeight(windowHeight - delta.y);
                        meshAnimator.layout();
                        meshAnimator.updateCollider();
                    });
                    meshAnimator.addTailLayout(new CB(meshAnimatorB2, meshAnimator, Anchor.TOP, 0, 0));
                    MeshAnimator meshAnimatorB3 = CreateResizeHandle(meshAnimator, delegate (Vector3 delta)
                    {
                        float windowWidth = meshAnimator.getWindowWidth();
                        // Handles that move x also subtract the same delta.x from width, so x +
                        // width stays fixed. For example, x 0 and width 2 dragged by 0.3 become x
                        // 0.3 and width 1.7, and the sum is still 2.
                        meshAnimator.setWindowX(meshAnimator.getWindowX() + delta.x);
                        meshAnimator.setWindowWidth(windowWidth - delta.x);
                        float windowHeight = meshAnimator.getWindowHeight();
                        meshAnimator.setWindowHeight(windowHeight - delta.y);
                        meshAnimator.layout();
                        meshAnimator.updateCollider();
                    });
                    meshAnimator.addTailLayout(new LB(meshAnimatorB3, meshAnimator, Anchor.TOP_RIGHT, 0, 0));
                    MeshAnimator meshAnimatorB4 = CreateResizeHandle(meshAnimator, delegate (Vector3 delta)
                    {
                        float windowWidth = meshAnimator.getWindowWidth();
                        meshAnimator.setWindowX(meshAnimator.getWindowX() + delta.x);
                        meshAnimator.setWindowWidth(windowWidth - delta.x);
                        meshAnimator.layout();
                        meshAnimator.updateCollider();
                    });
                    meshAnimator.addTailLayout(new LC(meshAnimatorB4, meshAnimator, Anchor.RIGHT, 0, 0));
                    MeshAnimator meshAnimatorB5 = CreateResizeHandle(meshAnimator, delegate (Vector3 delta)
                    {
                        float windowWidth = meshAnimator.getWindowWidth();
                        meshAnimator.setWindowX(meshAnimator.getWindowX() + delta.x);
                        // Handles that move y subtract delta.y from y and add it to height, so y +
                        // height stays fixed. For example, y 0 and height 1 with delta.y 0.2
                        // become y -0.2 and height 1.2, and the sum is still 1.
                        meshAnimator.setWindowY(meshAnimator.getWindowY() - delta.y);
                        meshAnimator.setWindowWidth(windowWidth - delta.x);
                        float windowHeight = meshAnimator.getWindowHeight();
                        meshAnimator.setWindowHeight(windowHeight + delta.y);
                        meshAnimator.layout();
                        meshAnimator.updateCollider();
                    });
                    meshAnimator.addTailLayout(new LT(meshAnimatorB5, meshAnimator, Anchor.BOTTOM_RIGHT, 0, 0));
                    MeshAnimator meshAnimatorB6 = CreateResizeHandle(meshAnimator, delegate (Vector3 delta)
                    {
                        meshAnimator.setWindowY(meshAnimator.getWindowY() - delta.y);
                        float windowHeight = meshAnimator.getWindowHeight();
                        meshAnimator.setWindowHeight(windowHeight + delta.y);
                        meshAnimator.layout();
                        meshAnimator.updateCollider();
                    });
                    meshAnimator.addTailLayout(new CT(meshAnimatorB6, meshAnimator, Anchor.BOTTOM, 0, 0));
                    MeshAnimator meshAnimatorB7 = CreateResizeHandle(meshAnimator, delegate (Vector3 delta)
                    {
                        float windowWidth = meshAnimator.getWindowWidth();
                        meshAnimator.setWindowY(meshAnimator.getWindowY() - delta.y);
                        meshAnimator.setWindowWidth(windowWidth + delta.x);
                        float windowHeight = meshAnimator.getWindowHeight();
                        meshAnimator.setWindowHeight(windowHeight + delta.y);
                        meshAnimator.layout();
                        meshAnimator.updateCollider();
                    });
                    meshAnimator.addTailLayout(new RT(meshAnimatorB7, meshAnimator, Anchor.BOTTOM_LEFT, 0, 0));
                    MeshAnimator meshAnimatorB8 = CreateResizeHandle(meshAnimator, delegate (Vector3 delta)
                    {
                        float windowWidth = meshAnimator.getWindowWidth();
                        meshAnimator.setWindowWidth(windowWidth + delta.x);
                        meshAnimator.layout();
                        meshAnimator.updateCollider();
                    });
                    meshAnimator.addTailLayout(new RC(meshAnimatorB8, meshAnimator, Anchor.LEFT, 0, 0));
                    // Sample controls are initialized before they are added. The checkbox uses
                    // addLayout (CC, CENTER) instead of a tail layout, and the button uses RT at
                    // TOP_RIGHT with a -0.2, -0.2 offset.
                    CheckboxControl checkboxControl = AnimatorRegistry.createFromResource<CheckboxControl>(Str.create("rcheck1"));
                    checkboxControl.initialize();
                    meshAnimator.addChild(checkboxControl, new Vector3(0, 0, -0.001f));
                    meshAnimator.addLayout(new CC(checkboxControl, meshAnimator, Anchor.CENTER, 0f, 0f));
                    ButtonControl buttonControl = AnimatorRegistry.createFromResource<ButtonControl>(Str.create("rsmallbtn12"));
                    buttonControl.initialize();
                    meshAnimator.addChild(buttonControl, new Vector3(0, 0, -0.001f));
                    meshAnimator.addLayout(new RT(buttonControl, meshAnimator, Anchor.TOP_RIGHT, -0.2f, -0.2f));
                    // The 2 by 1 starting size is set after all children and layouts exist, so the
                    // single layout() call places everything. The collider is added only after
                    // that layout.
                    meshAnimator.setWindowWidth(2);
                    meshAnimator.setWindowHeight(1);
                    meshAnimator.layout();
                    meshAnimator.addCollider();
                    meshAnimator.enableDD(true);
                    // Dragging the window body adds the delta to the transform's x and y;
                    // ApplyTransform pushes the change to the object.
                    meshAnimator.setDDListeners(null, delegate (Vector3 delta)
                    {
                        meshAnimator.TransformDataComponent.x += delta.x;
                        meshAnimator.TransformDataComponent.y += delta.y;
                        meshAnimator.TransformDataComponent.ApplyTransform();
                    }, null);
                    // Depth is set only after the window is added as HUD, then applied with
                    // ApplyTransform.
                    GameContext.windowManager.addWindow(meshAnimator, WindowType.HUD);
                    meshAnimator.TransformDataComponent.z = ObjectTransform.ComputeDepth(-1, 0f) + 900f;
                    meshAnimator.TransformDataComponent.ApplyTransform();
                }
            });
            // Tutorial darkening is turned off before the new scene loads.
            ni.game.tutorial.TutorialManager.isDarkenMode = false;
            // The temporary editor folder under the data path is deleted recursively with
            // everything in it; if it doesn't exist, nothing happens.
            string text = GameContext.getDataFolderPath() + "/editor/tempLevel";
            if (Directory.Exists(text))
            {
                Directory.Delete(text, true);
            }
            // Any existing editor is reset before its reference is dropped and a new one is
            // created.
            if (myLevelEditor != null)
            {
                myLevelEditor.ResetEditor();
                CloseLevelEditor();
            }
            OpenLevelEditor(levelMode);
            GameContext.setMeshEditorMode(false);
            GameContext.setEditorMode(true);
            // The load is asynchronous; the listener registered above completes the editor setup
            // when SceneLoadedEvent arrives.
            GameContext.levelManager.loadLevelAsync(str, 0, false, false);
        }

        /// <summary>
        /// The cheat-mode set: spot visibility, add resources and level completed.
        /// </summary>
        private static void RegisterBasicShortcuts()
        {
            RegisterSpotVisibilityShortcut();
            RegisterAddResourcesShortcut();
            RegisterLevelCompletedShortcut();
        }

        private static void RegisterCheatShortcuts()
        {
            RegisterAddResourcesShortcut();
            RegisterAddGlobalResourceShortcut();
            RegisterCheatWindowShortcut();
            RegisterSpotVisibilityShortcut();
            RegisterUnlockSpotsShortcut();
            RegisterLevelCompletedShortcut();
            RegisterTimeSlowShortcut();
            RegisterTimeFastShortcut();
            RegisterTimeFasterShortcut();
            RegisterTimeSlowerShortcut();
            RegisterTimeNormalShortcut();
        }

        /// <summary>
        /// DebugConfig is loaded before any shortcut is registered. This set also adds the key-down
        /// listener that forwards keys to the level editor.
        /// </summary>
        private static void RegisterAllShortcuts()
        {
            DebugConfig.load();
            RegisterAddResourcesShortcut();
            RegisterCheatWindowShortcut();
            RegisterSpotVisibilityShortcut();
            RegisterUnlockSpotsShortcut();
            RegisterLevelCompletedShortcut();
            RegisterTimeSlowShortcut();
            RegisterTimeFastShortcut();
            RegisterTimeFasterShortcut();
            RegisterTimeSlowerShortcut();
            RegisterTimeNormalShortcut();
            RegisterTimeStepShortcut();
            RegisterResourcesBalanceShortcut();
            RegisterWeatherParamsShortcut();
            RegisterSaturationShortcut();
            RegisterReturnZoomShortcut();
            RegisterKeyDownListener();
            RegisterToggleUIShortcut();
            RegisterAddGlobalResourceShortcut();
            RegisterEmptyResourcesShortcut();
            RegisterPauseShortcut();
            RegisterUpgradeBuildingsShortcut();
            RegisterOpenWindowEditorShortcut();
            RegisterOpenLevelEditorShortcut();
            RegisterOpenMeshAnimatorEditorShortcut();
            RegisterToggleBotShortcut();
            RegisterReloadAnimatorsShortcut();
        }

        /// <summary>
        /// Toggles spot visibility to the opposite of its current state. The BoolFunc passed with
        /// the action returns true only outside editor mode; most shortcuts below use the same
        /// condition.
        /// </summary>
        private static void RegisterSpotVisibilityShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutSpotVisibilityToggle, new ActionCallback(delegate
            {
                SpotManager.showSpots(!SpotManager.isSpotsVisible());
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false);
        }

        /// <summary>
        /// Built as a Shortcut bound directly to KeyCode.T, not through registerShortcutAction.
        /// Each press calls Tick once on the shared bot.
        /// </summary>
        private static void RegisterToggleBotShortcut()
        {
            GameContext.shortcutManager.addShortcut(new ni.ui.shortcuts.Shortcut(KeyCode.T, strShortcutCheatToggleBot, true, false, false, new ActionCallback(delegate
            {
                myBotPlayer.Tick();
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false, null));
        }

        /// <summary>
        /// Hides debug stats, then schedules a reload of the previous state path into the editor
        /// after 500. The reload is scheduled only when a level object exists.
        /// </summary>
        private static void RegisterOpenLevelEditorShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutEditorOpenLevelEditor, new ActionCallback(delegate
            {
                GameContext.getApp().showDebugStats(false);
                LevelObject levelObject = LevelObject.getLevelObject();
                if (levelObject != null)
                {
                    GameContext.jobProcessor.Schedule(500, delegate
                    {
                        LoadEditorLevel(GameContext.levelManager.getPreviousStatePath());
                    }, "edit level");
                }
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false);
        }

        private static void RegisterOpenMeshAnimatorEditorShortcut()
        {
            // The window fabric is registered once, when the shortcut is registered, not on each
            // press.
            GameContext.windowManager.registerWindowFabric(str_DataWindows_MeshAnimatorEditorWindow, new MainWindowFabric());
            GameContext.shortcutManager.registerShortcutAction(strShortcutEditorOpenMeshAnimatorEditor, new ActionCallback(delegate
            {
                GameContext.getApp().showDebugStats(false);
                // Mesh editor mode is set right away, so this shortcut's own condition turns false
                // until the mode is cleared. The scheduled job loads the empty window scene, and
                // its one-shot listener opens the editor and the window after the load.
                GameContext.setMeshEditorMode(true);
                GameContext.jobProcessor.Schedule(500, delegate
                {
                    IListenerHolder holder = null;
                    holder = GameContext.eventRouter.registerListener<SceneLoadedEvent>(delegate
                    {
                        holder.unlisten();
                        OpenMeshAnimatorEditor();
                        GameContext.windowManager.openWindow<EditorWindows.MeshAnimatorEditorWindow>(str_DataWindows_MeshAnimatorEditorWindow, WindowType.HUD);
                    });
                    GameContext.levelManager.loadLevelOrWindow(Str.create("Data/Windows/Empty"));
                }, "edit mesh animator");
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode() && !GameContext.isMeshEditorMode();
            }), false);
        }

        /// <summary>
        /// The condition always returns true, so animator data can be reloaded in editor mode and
        /// outside it.
        /// </summary>
        private static void RegisterReloadAnimatorsShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutReloadAnimators, new ActionCallback(delegate
            {
                AnimatorRegistry.loadObjectsData();
            }), new BoolFunc(delegate
            {
                return true;
            }), false);
        }

        /// <summary>
        /// Logs if a logger exists, hides debug stats, and schedules LoadEmptyWindowScene after
        /// 500.
        /// </summary>
        private static void RegisterOpenWindowEditorShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutEditorOpenWindowEditor, new ActionCallback(delegate
            {
                GameContext.getLogger(null)?.log("Open Window Editor");
                GameContext.getApp().showDebugStats(false);
                GameContext.jobProcessor.Schedule(500, delegate
                {
                    LoadEmptyWindowScene();
                }, "edit window");
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false);
        }

        /// <summary>
        /// Works only in editor mode. When the level object is an EELevelObject and
        /// upgradeAllBuildings returns true, saving is disabled on the current editor, if there is
        /// one.
        /// </summary>
        private static void RegisterUpgradeBuildingsShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutEditorUpgradeBuildings, new ActionCallback(delegate
            {
                if (LevelObject.getLevelObject() is EELevelObject eELevelObject && eELevelObject.upgradeAllBuildings())
                {
                    LevelEditor2 levelEditor = GetLevelEditor();
                    if (levelEditor != null)
                    {
                        levelEditor.myIsSaveLevelAllowed = false;
                    }
                }
            }), new BoolFunc(delegate
            {
                return GameContext.isEditorMode();
            }), false);
        }

        /// <summary>
        /// Flips the cheat-manager pause flag on each press.
        /// </summary>
        private static void RegisterPauseShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutGameplayPause, new ActionCallback(delegate
            {
                GameTime.SetPausedByCheatManager(!GameTime.IsPausedByCheatManager());
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false);
        }

        private static void RegisterEmptyResourcesShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutCheatEmptyResources, new ActionCallback(delegate
            {
                ClearResources();
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false);
        }

        private static void RegisterAddGlobalResourceShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutCheatAddGlobalResource, new ActionCallback(delegate
            {
                GameContext.getApp().addGlobalResource();
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false);
        }

        private static void RegisterToggleUIShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutCheatToggleUI, new ActionCallback(delegate
            {
                ToggleUI();
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false);
        }

        private static void RegisterCheatWindowShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutCheatOpenCheatWindow, new ActionCallback(delegate
            {
                if (myCheatPropertiesContextMenu == null)
                {
                    myCheatPropertiesContextMenu = BaseObject.createObject<DebugContextMenu>();
                    GameContext.addObject(myCheatPropertiesContextMenu);
                    myCheatPropertiesContextMenu.layout();
                    myCheatPropertiesContextMenu.setActive(false);
                }
                if (!myCheatPropertiesContextMenu.isActiveDeeply())
                {
                    myCheatPropertiesContextMenu.setActive(true);
                    GameContext.windowManager.addWindow(myCheatPropertiesContextMenu, ni.ui.WindowType.SystemTopNoModal);
                    Vector3 position = myCheatPropertiesContextMenu.transform.position;
                    Vector3 mouseWorldPoint = GameContext.getCamera().ScreenToWorldPoint(WindowManager.getMousePoint());
                    myCheatPropertiesContextMenu.transform.position = new Vector3(mouseWorldPoint.x, mouseWorldPoint.y, position.z);
                }
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false);
        }

        private static void RegisterResourcesBalanceShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutCheatOpenResourcesBalanceWindow, new ActionCallback(delegate
            {
                ShowResourcesBalancePanel();
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false);
        }

        private static void RegisterWeatherParamsShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutCheatOpenWeatherParametersWindow, new ActionCallback(delegate
            {
                ShowWeatherParamsPanel();
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false);
        }

        /// <summary>
        /// Saturation steps up by 0.1 and wraps to 0 once it goes above 0.4. For example, 0.4
        /// becomes 0.5, which is above 0.4, so it is set to 0.
        /// </summary>
        private static void RegisterSaturationShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutCheatChangeCameraSaturation, new ActionCallback(delegate
            {
                float mainCameraSaturation = ni.camera.CameraUtils.getMainCameraSaturation();
                mainCameraSaturation += 0.1f;
                if (mainCameraSaturation > 0.4f)
                {
                    mainCameraSaturation = 0f;
                }
                ni.camera.CameraUtils.setMainCameraSaturation(mainCameraSaturation);
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false);
        }

        /// <summary>
        /// Unlike most shortcuts here, this one is available only in editor mode.
        /// </summary>
        private static void RegisterReturnZoomShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutCheatReturnZoom, new ActionCallback(delegate
            {
                ni.camera.CameraUtils.adjustBetween_21x9_And_4x3(GameContext.getCamera(), halfScreenHeight);
            }), new BoolFunc(delegate
            {
                return GameContext.isEditorMode();
            }), false);
        }

        /// <summary>
        /// Adds a FloatTween built with 1.5, 1 and 0 and QuadOut easing; each value it reports
        /// becomes the gameplay time scale. The fast shortcut uses the same tween with the last two
        /// values swapped and Smooth easing.
        /// </summary>
        private static void RegisterTimeSlowShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutGameplayTimeSlow, new ActionCallback(delegate
            {
                TweenManager.addTween(new FloatTween(1.5f, 1f, 0f, new InterpolateFunction(EaseFunctions.QuadOut), delegate (object value)
                {
                    GameTime.SetGameplayTimeScale((float)value);
                }, false));
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false);
        }

        private static void RegisterTimeFastShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutGameplayTimeFast, new ActionCallback(delegate
            {
                TweenManager.addTween(new FloatTween(1.5f, 0f, 1f, new InterpolateFunction(EaseFunctions.Smooth), delegate (object value)
                {
                    GameTime.SetGameplayTimeScale((float)value);
                }, false));
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false);
        }

        /// <summary>
        /// The step size depends on the current scale: 0.05 at or below 1, and 0.5 above. For
        /// example, 1 becomes 1.05, then 1.55, then 2.05.
        /// </summary>
        private static void RegisterTimeFasterShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutGameplayTimeFaster, new ActionCallback(delegate
            {
                float currentSpeed = GameTime.GetGameplayTimeScale();
                if (currentSpeed <= 1)
                {
                    GameTime.SetGameplayTimeScale(currentSpeed + 0.05f);
                }
                else
                {
                    GameTime.SetGameplayTimeScale(currentSpeed + 0.5f);
                }
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false);
        }

        /// <summary>
        /// Mirrors the faster shortcut, so a pair of presses doesn't always cancel out. For
        /// example, 1 goes up to 1.05, but 1.05 is above 1, so slowing gives 0.55. A result below 0
        /// is then clamped to 0, for example 0.03 becomes -0.02 and then 0.
        /// </summary>
        private static void RegisterTimeSlowerShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutGameplayTimeSlower, new ActionCallback(delegate
            {
                float currentSpeed = GameTime.GetGameplayTimeScale();
                if (currentSpeed <= 1)
                {
                    GameTime.SetGameplayTimeScale(currentSpeed - 0.05f);
                }
                else
                {
                    GameTime.SetGameplayTimeScale(currentSpeed - 0.5f);
                }
                currentSpeed = GameTime.GetGameplayTimeScale();
                if (currentSpeed < 0f)
                {
                    GameTime.SetGameplayTimeScale(0f);
                }
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false);
        }

        /// <summary>
        /// Resets the gameplay time scale to exactly 1, with no tween.
        /// </summary>
        private static void RegisterTimeNormalShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutGameplayTimeNormal, new ActionCallback(delegate
            {
                GameTime.SetGameplayTimeScale(1f);
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false);
        }

        /// <summary>
        /// Runs the game at the remembered speed until a zero-delay job sets the scale back to 0. A
        /// current scale that NIMathUtils.zero treats as zero isn't stored. For example, after
        /// running at 2 and pausing at 0, a press runs at 2 again and then returns to 0.
        /// </summary>
        private static void RegisterTimeStepShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutGameplayTimeStep, new ActionCallback(delegate
            {
                float num = GameTime.GetGameplayTimeScale();
                if (!ni.utils.math.NIMathUtils.zero(num))
                {
                    myLastSpeed = num;
                }
                GameTime.SetGameplayTimeScale(myLastSpeed);

                GameContext.jobProcessor.Schedule(0, delegate
                {
                    GameTime.SetGameplayTimeScale(0f);
                }, "gameplay step");
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false);
        }

        /// <summary>
        /// Unblocks all spots through SpotManager.
        /// </summary>
        private static void RegisterUnlockSpotsShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutCheatUnlockAllSpots, new ActionCallback(delegate
            {
                SpotManager.unblockAllSpots();
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false);
        }

        /// <summary>
        /// Goes through FireLevelCompletedTrigger, so an already completed level doesn't get a
        /// second event.
        /// </summary>
        private static void RegisterLevelCompletedShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutCheatLevelCompleted, new ActionCallback(delegate
            {
                FireLevelCompletedTrigger();
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false);
        }

        /// <summary>
        /// Passes true, so each press also adds 20 workers along with the resources.
        /// </summary>
        private static void RegisterAddResourcesShortcut()
        {
            GameContext.shortcutManager.registerShortcutAction(strShortcutCheatAddResources, new ActionCallback(delegate
            {
                AddGameplayResources(true);
            }), new BoolFunc(delegate
            {
                return !GameContext.isEditorMode();
            }), false);
        }

        /// <summary>
        /// The listener is never unlistened. It forwards key-down events only while editor mode is
        /// on and a level editor exists.
        /// </summary>
        private static void RegisterKeyDownListener()
        {
            GameContext.eventRouter.registerListener<ni.ui.KeyDownEvent>(delegate (ni.ui.KeyDownEvent keyDownEvent)
            {
                if (GameContext.isEditorMode() && myLevelEditor != null)
                {
                    myLevelEditor.OnKeyDown(keyDownEvent);
                }
            });
        }
    }
}
