/*
 * LevelManager runs transitions between levels and windows. A load first fires a before-unload
 * event and clears gameplay tweens and jobs. When fading is switched on, it then tints a shade
 * window towards black. After a scheduled delay it unloads every tracked Unity scene, creates a
 * fresh empty scene and builds a LevelObject or a UI window inside it. Each loaded path is pushed
 * onto a state stack, and LoadSceneEvent instances mark the start and finish of loading. The
 * static InLevel flag is set 500 ms after LevelLoadedEvent and cleared on LevelUnLoadedEvent.
 */
using Tweening;

namespace ni.game.based {

    public class LevelManager {

        /// <summary>
        /// Created lazily by getShadeWindow; the shading tweens use it and reach it only through
        /// that method.
        /// </summary>
        private ni.ui.UIWindowBaseObject myShadeWindow = null;
        /// <summary>
        /// Scenes that unloadAllScenes will unload; seeded in the constructor with every scene open
        /// at that time, then extended by createScene and loadScene.
        /// </summary>
        private readonly System.Collections.Generic.List<UnityEngine.SceneManagement.Scene> myScenes = new System.Collections.Generic.List<UnityEngine.SceneManagement.Scene>();
        /// <summary>
        /// Fallback type for the level object when myLevelTypes has no entry for the level path.
        /// </summary>
        private System.Type myLevelObjectType = typeof(ni.game.based.LevelObject);
        /// <summary>
        /// Paths pushed by addState, loadWindow and __system_loadLevel; getPreviousStatePath peeks
        /// its top.
        /// </summary>
        private readonly Collections.StateStack<ni.utils.str.Str> myStates = new Collections.StateStack<ni.utils.str.Str>(100);
        /// <summary>
        /// Per-path overrides of the level object type, filled by the two-argument
        /// setLevelObjectType.
        /// </summary>
        private Collections.KeyValueMap<ni.utils.str.Str, System.Type> myLevelTypes = new Collections.KeyValueMap<ni.utils.str.Str, System.Type>();

        /// <summary>
        /// Reused for every load: this instance (isStarted true) is fired when loading begins, the
        /// next one (false) when it ends.
        /// </summary>
        private readonly ni.game.based.LoadSceneEvent startLoadingSceneEvent = new ni.game.based.LoadSceneEvent(true);
        private readonly ni.game.based.LoadSceneEvent finishLoadingSceneEvent = new ni.game.based.LoadSceneEvent(false);
        private readonly ni.game.based.SceneLoadedEvent sceneLoadedEvent = new ni.game.based.SceneLoadedEvent();

        /// <summary>
        /// Tint on the shade window's offscreen camera; the shading tween raises its intensity from
        /// 0 to 1 and the unshading tween lowers it from 1 to 0.
        /// </summary>
        private CameraEffects.TintEffect2 myTint = null;
        /// <summary>
        /// Static, so InLevel reads the same value whatever LevelManager instance set it.
        /// </summary>
        private static bool myInLevel = false;
        /// <summary>
        /// False until fadingOn is called; while false, both shading methods skip their tweens.
        /// </summary>
        private bool myFading = false;
        /// <summary>
        /// Source of unique names for scenes created per load: scene1, scene2, and so on.
        /// </summary>
        private int sceneCounter = 0;
        private FloatTween myShadingTween = null;
        /// <summary>
        /// True while an unshading tween runs; it blocks a second unshading and makes shading-tween
        /// updates ignore their values.
        /// </summary>
        private bool myShadingOut = false;
        /// <summary>
        /// Last positive level number read from a non-temp level path; -1 until the first such
        /// load; tempLevel loads reuse it.
        /// </summary>
        private int myPrevLevelNum = -1;

        /// <summary>
        /// Registers the scenes already open at construction so the first unloadAllScenes also
        /// unloads them.
        /// </summary>
        public LevelManager() {
            GameContext.getLogger(LogLevel.core)?.log("blue", "LevelManager is up");
            for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++) {
                UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i);
                GameContext.getLogger(LogLevel.debug)?.log("blue", "Active scene: " + scene.name);
                this.myScenes.Add(scene);
            }

            GameContext.eventRouter.registerListener<ni.game.based.LevelLoadedEvent>(this.onLevelLoadedHandler);
            GameContext.eventRouter.registerListener<ni.game.based.LevelUnLoadedEvent>(this.onLevelUnLoadedHandler);
        }


        public void addState(ni.utils.str.Str newState) {
            this.myStates.add(newState);
        }

        public void clearStates() {
            this.myStates.clear();
        }

        /// <summary>
        /// InLevel is only set once a 500 ms scheduled job runs, not at the moment the level
        /// reports loaded.
        /// </summary>
        private void onLevelLoadedHandler(ni.game.based.LevelLoadedEvent anEvent) {
            GameContext.jobProcessor.Schedule(500, () => {
                LevelManager.InLevel = true;
            }, "test");
        }

        /// <summary>
        /// Fired before every level or window transition: resets the tutorial variable to 0,
        /// unpauses level logic and leaves InLevel false.
        /// </summary>
        private void onLevelUnLoadedHandler(ni.game.based.LevelUnLoadedEvent anEvent) {
            GameContext.logicManager.getVariable(ni.game.logic.SystemStrings.str_IsTutorialActive).setValue(0);
            GameTime.SetPausedByLevelLogic(false);
            LevelManager.InLevel = false;
        }

        public static bool InLevel {
            get {
                return LevelManager.myInLevel;
            }
            set {
                LevelManager.myInLevel = value;
            }
        }

        /// <summary>
        /// Returns the top of the state stack, which after a load is the path that was just pushed
        /// for it.
        /// </summary>
        public ni.utils.str.Str getPreviousStatePath() {
            return this.myStates.peek();
        }

        public void setLevelObjectType(System.Type levelObjectType) {
            this.myLevelObjectType = levelObjectType;
        }

        public void setLevelObjectType(ni.utils.str.Str levelPath, System.Type levelObjectType) {
            this.myLevelTypes.set(levelPath, levelObjectType);
        }

        public void fadingOn() {
            this.myFading = true;
        }

        /// <summary>
        /// Builds the shade window on first call. An offscreen camera with a 200x200 texture
        /// renders all layers (culling mask -1), and a black tint is set to 0.5 intensity. The
        /// window is left inactive and registered with GameContext. Later calls return the same
        /// window.
        /// </summary>
        public ni.ui.UIWindowBaseObject getShadeWindow() {
            if (this.myShadeWindow == null) {
                this.myShadeWindow = BaseObject.createObject<ni.ui.UIWindowBaseObject>(null);
                this.myShadeWindow.name = "ShadeWindow";
                ni.game.based.OffscreenCameraTexture offscreenCamera = BaseObject.createObject<ni.game.based.OffscreenCameraTexture>(null);
                this.myShadeWindow.addChild(offscreenCamera, UnityEngine.Vector3.zero);
                offscreenCamera.myTextureSizeX = 200;
                offscreenCamera.myTextureSizeY = 200;
                // The texture sizes are assigned before _onCreated is called on the camera object.
                offscreenCamera._onCreated();
                offscreenCamera.getCamera().cullingMask = -1;

                this.myTint = offscreenCamera.addComponent<CameraEffects.TintEffect2>();
                this.myTint._Tint = UnityEngine.Color.black;
                this.myTint._Intensity = 0.5f;
                this.myTint.updateShader();

                this.myShadeWindow.setActive(false);
                GameContext.addObject(this.myShadeWindow);
            }
            return this.myShadeWindow;
        }

        /// <summary>
        /// Each pass re-reads First and stops when the list is empty; every object is detached from
        /// its parent and destroyed before its node is removed.
        /// </summary>
        private static void destroyObjects(System.Collections.Generic.LinkedList<BaseObject> baseObjects) {
            for (System.Collections.Generic.LinkedListNode<BaseObject> node = baseObjects.First; node != null; node = baseObjects.First) {
                BaseObject baseObject = node.Value;
                baseObject.Parent = null;
                baseObject.destroy();
                baseObjects.RemoveFirst();
            }
        }

        /// <summary>
        /// Tears down the current content in order: grid layer children, all windows, audio, the
        /// object named LevelObjects, then every tracked scene and unused resources.
        /// </summary>
        public void unloadAllScenes() {
            ni.game.based.LevelObject levelObject = ni.game.based.LevelObject.getLevelObject();
            if (levelObject != null) {
                LevelManager.destroyObjects(levelObject.GridgroundLayer.getChildren());
            }
            GameContext.windowManager.removeAllWindows();
            GameContext.audioManager.stopAll();
            GameContext.audioManager.destroy();

            UnityEngine.GameObject levelObjects = UnityEngine.GameObject.Find("LevelObjects");
            if (levelObjects != null) {
                // Clearing the name means a later Find("LevelObjects") cannot return this object,
                // even if it is still around.
                levelObjects.name = string.Empty;
                BaseObject.destroy(levelObjects);
            }
            foreach (UnityEngine.SceneManagement.Scene scene in this.myScenes) {
                GameContext.getLogger(LogLevel.debug)?.log("yellow", "Unload scene: " + scene.name);
                // UnloadSceneAsync only starts the unload; the list is cleared right after,
                // without waiting for it to finish.
                UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(scene);
            }
            this.myScenes.Clear();
            GameContext.resourceManager.UnloadUnused();
        }

        public string sceneName() {
            // The counter is raised before use, so the first name is "scene1".
            this.sceneCounter++;
            return "scene" + this.sceneCounter;
        }

        public void createScene(string sceneName) {
            UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.CreateScene(sceneName);
            // Making the new scene active puts objects created afterwards into it; it is tracked
            // so the next unloadAllScenes removes it.
            UnityEngine.SceneManagement.SceneManager.SetActiveScene(scene);
            this.myScenes.Add(scene);
            GameContext.getLogger(LogLevel.debug)?.log("blue", "Scene transfered to: " + sceneName);
        }

        public void loadScene(string sceneName) {
            // Single mode closes all other loaded scenes in Unity.
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName, UnityEngine.SceneManagement.LoadSceneMode.Single);
            this.myScenes.Add(UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneName));
            GameContext.getLogger(LogLevel.debug)?.log("blue", "Scene loaded: " + sceneName);
        }

        /// <summary>
        /// Not a Unity async load: it schedules an unload of all scenes plus a normal loadScene
        /// after the given delay.
        /// </summary>
        public void loadSceneAsync(string sceneName, int timeoutInMilliSeconds) {
            GameContext.jobProcessor.Schedule(timeoutInMilliSeconds, () => {
                GameContext.levelManager.unloadAllScenes();
                this.loadScene(sceneName);
            }, "Transfer Scene : " + sceneName);
        }

        /// <summary>
        /// Keeps only the digits and parses them together, so "world2/level5" becomes "25" before
        /// parsing.
        /// </summary>
        public static int getLevelNumFromPath(string path) {
            string path2 = System.Text.RegularExpressions.Regex.Replace(path, "[^0-9]", string.Empty);
            int levelNum;
            ni.utils.math.NIMathUtils.TryParse(path2, out levelNum);
            return levelNum;
        }

        private void destroyTween() {
            if (this.myShadingTween != null) {
                this.myShadingTween.destroy();
                this.myShadingTween = null;
            }
        }

        /// <summary>
        /// Shows the shade window and kills any running tween. Without fading, tweenCompleted runs
        /// at once, synchronously. Otherwise the tint goes linearly from 0 to 1 over 0.5 s, and the
        /// callback then runs tweenCompleted and drops the tween.
        /// </summary>
        public void createShadingTween(VoidHandler tweenCompleted = null) {
            this.getShadeWindow().setActive(true);
            this.getShadeWindow().transform.localPosition = UnityEngine.Vector3.zero;
            this.destroyTween();
            if (!this.myFading) {
                if (tweenCompleted != null) {
                    tweenCompleted();
                }
                return;
            }
            // During an unshading the intensity is not reset, and the update lambda below ignores
            // its values.
            if (!this.myShadingOut) {
                this.myTint._Intensity = 0;
                this.myTint.updateShader();
            }
            this.myShadingTween = new FloatTween(0.5f, 0, 1, EaseFunctions2.Linear, (object value) => {
                if (this.myShadingOut) {
                    return;
                }
                this.myTint._Intensity = (float)value;
                this.myTint.updateShader();
            }, false);
            this.myShadingTween.SetCallback(() => {
                if (tweenCompleted != null) {
                    tweenCompleted();
                }
                this.destroyTween();
            });
            TweenManager.addTween(this.myShadingTween);
        }

        /// <summary>
        /// Fades the shade out over shadingTime with exponential easing, from intensity 1 to 0,
        /// then hides the window and clears myShadingOut. A call while one is running is ignored.
        /// </summary>
        public void createUnshadingTween(float shadingTime = 0.5f) {
            if (this.myShadingOut) {
                return;
            }
            this.myShadingOut = true;
            // Without fading, the flag is cleared again so a later call is not blocked, and
            // nothing is shown.
            if (!this.myFading) {
                this.myShadingOut = false;
                return;
            }
            this.getShadeWindow().setActive(true);
            this.myTint._Intensity = 1f;
            this.myTint.updateShader();
            this.getShadeWindow().transform.localPosition = UnityEngine.Vector3.zero;
            this.destroyTween();
            this.myShadingTween = new FloatTween(shadingTime, 1, 0, EaseExponential.Standard, (object value) => {
                this.myTint._Intensity = (float)value;
                this.myTint.updateShader();
            }, false);
            this.myShadingTween.SetCallback(() => {
                this.destroyTween();
                this.getShadeWindow().setActive(false);
                this.myShadingOut = false;
            });
            TweenManager.addTween(this.myShadingTween);
        }

        /// <summary>
        /// Fires the unload and start-loading events at once. After the delay it hides the shade,
        /// clears all scenes, creates a fresh active scene and builds the level there.
        /// </summary>
        private void _loadLevelAsync(ni.utils.str.Str levelPath, int timeoutInMilliSeconds, bool directFile) {
            GameContext.eventRouter.fireEvent<ni.game.based.LevelUnLoadedEvent>(new ni.game.based.LevelUnLoadedEvent());
            GameContext.eventRouter.fireEvent<ni.game.based.LoadSceneEvent>(this.startLoadingSceneEvent);

            GameContext.jobProcessor.Schedule(timeoutInMilliSeconds, () => {
                this.getShadeWindow().setActive(false);
                GameContext.levelManager.unloadAllScenes();
                this.createScene(this.sceneName());
                this.__system_loadLevel(levelPath, directFile);
            }, "Load level : " + levelPath);
        }


        /// <summary>
        /// Clears gameplay tweens and jobs first. With shading, the load starts from the tween's
        /// completion callback. Without it, the load starts at once.
        /// </summary>
        public void loadLevelAsync(ni.utils.str.Str levelPath,
                int timeoutInMilliSeconds,
                bool withShading = true, bool directFile = false) {

            GameContext.eventRouter.fireEvent<ni.game.based.BeforeLevelUnLoadedEvent>(new ni.game.based.BeforeLevelUnLoadedEvent());

            TweenManager.destroyGameplayTweens();
            GameContext.gameplayProcessor.Clear();

            if (withShading) {
                this.createShadingTween(() => {
                    this._loadLevelAsync(levelPath, timeoutInMilliSeconds, directFile);
                });
            }
            else {
                this._loadLevelAsync(levelPath, timeoutInMilliSeconds, directFile);
            }
        }

        /// <summary>
        /// Same flow as loadLevelAsync but always goes through createShadingTween, which calls
        /// straight through when fading is off, and builds a window of type T instead of a level.
        /// </summary>
        public void loadWindowAsync<T>(ni.utils.str.Str windowPath,
                    int timeoutInMilliSeconds, bool loadFromFile = true) where T : ni.ui.UIWindowBaseObject {

            GameContext.eventRouter.fireEvent<ni.game.based.BeforeLevelUnLoadedEvent>(new ni.game.based.BeforeLevelUnLoadedEvent());

            TweenManager.destroyGameplayTweens();
            GameContext.gameplayProcessor.Clear();

            this.createShadingTween(() => {

                GameContext.eventRouter.fireEvent<ni.game.based.LevelUnLoadedEvent>(new ni.game.based.LevelUnLoadedEvent());
                GameContext.eventRouter.fireEvent<ni.game.based.LoadSceneEvent>(this.startLoadingSceneEvent);

                GameContext.jobProcessor.Schedule(timeoutInMilliSeconds, () => {
                    this.getShadeWindow().setActive(false);
                    GameContext.levelManager.unloadAllScenes();
                    this.createScene(this.sceneName());
                    this.loadWindow<T>(windowPath, loadFromFile);
                }, "Load window : " + windowPath);
            });
        }

        /// <summary>
        /// The window is named LevelObjects so the next unloadAllScenes finds and destroys it. It
        /// is placed at z 900 on both the transform and its data component.
        /// </summary>
        private void loadWindow<T>(ni.utils.str.Str windowPath, bool loadFromFile = true) where T : ni.ui.UIWindowBaseObject {
            this.myStates.add(windowPath);

            ni.ui.UIWindowBaseObject window = GameContext.windowManager.addWindowAsComponent(windowPath, typeof(T));
            window.name = "LevelObjects";

            if (loadFromFile) {
                window.loadFromFile(windowPath);
            }
            ComponentUtils.setZPosition(window.transform, 900);
            window.TransformDataComponent.z = 900;

            GameContext.windowManager.addWindow(window, ni.ui.WindowType.Main);
            GameContext.getLogger(LogLevel.debug)?.log("blue", "Window loaded: " + windowPath);

            GameContext.eventRouter.fireEvent<ni.ui.UIWindowLoadedEvent>(new ni.ui.UIWindowLoadedEvent(windowPath, window));
            GameContext.eventRouter.fireEvent<ni.game.based.SceneLoadedEvent>(this.sceneLoadedEvent);
            GameContext.eventRouter.fireEvent<ni.game.based.LoadSceneEvent>(this.finishLoadingSceneEvent);
        }

        /// <summary>
        /// The path is pushed at once, but the level is built in a job scheduled with a delay of 0,
        /// so the log line below runs before the level exists.
        /// </summary>
        public void __system_loadLevel(ni.utils.str.Str levelPath, bool directFile) {
            this.myStates.add(levelPath);

            GameContext.jobProcessor.Schedule(0, () => {
                // Every logic variable is reset to its default before the new level object is
                // created.
                System.Collections.Generic.List<ni.utils.calc.CalcVarBase> variables = GameContext.logicManager.getVariables();
                for (int i = 0; i < variables.Count; i++) {
                    variables[i].setDefaultValue();
                }

                System.Type levelObjectType = this.myLevelTypes.get(levelPath);
                if (levelObjectType == null) {
                    levelObjectType = this.myLevelObjectType;
                }

                ni.game.based.LevelObject levelObject = ni.game.based.LevelObject.createLevelObject(levelObjectType);
                // For "levels/level3" the number 3 is stored as the previous number and set on the
                // level. A path containing tempLevel gets myPrevLevelNum instead, and a path with
                // no positive number sets neither.
                if (!levelPath.String.Contains("tempLevel")) {
                    int num = LevelManager.getLevelNumFromPath(levelPath.String);
                    if (num > 0) {
                        this.myPrevLevelNum = num;
                        levelObject.setLevelNum(num);
                    }
                }
                else { //donl't changed prev num with tempLevels
                    levelObject.setLevelNum(this.myPrevLevelNum);
                }

                GameContext.eventRouter.fireEvent<ni.game.based.LevelPreLoadEvent>(new ni.game.based.LevelPreLoadEvent());
                // Load exceptions are registered and not rethrown, so positioning, onLoaded and
                // the loaded events still run on a partially loaded object.
                try {
                    if (directFile) {
                        levelObject.loadFromDirectFile(levelPath);
                    }
                    else {
                        levelObject.loadFromFile(levelPath);
                    }
                }
                catch (System.Exception anException) {
                    GameContext.errorManager.registerException(anException, "");
                }

                ComponentUtils.setZPosition(levelObject.transform, 900);
                levelObject.TransformDataComponent.z = 900;

                levelObject.setScaleForZ(150f);
                levelObject.onLoaded();

                // Variables tagged clearAfterLevelLoading are reset a second time after onLoaded,
                // discarding values set while the level loaded.
                variables = GameContext.logicManager.getVariables(ni.utils.str.Str.create("clearAfterLevelLoading"));
                for (int j = 0; j < variables.Count; j++) {
                    variables[j].setDefaultValue();
                }

                GameContext.windowManager.addWindow(levelObject, ni.ui.WindowType.Main);
                GameContext.eventRouter.fireEvent<ni.game.based.LevelLoadedEvent>(new ni.game.based.LevelLoadedEvent(levelObject));
                GameContext.eventRouter.fireEvent<ni.game.based.SceneLoadedEvent>(this.sceneLoadedEvent);
                GameContext.eventRouter.fireEvent<ni.game.based.LoadSceneEvent>(this.finishLoadingSceneEvent);
            }, "__system_loadLevel");

            GameContext.getLogger(LogLevel.debug)?.log("blue", "Level loaded: " + levelPath);
        }

        public void loadLevelOrWindow(ni.utils.str.Str startLevel, int timeout = 0) {
            // An ordinal, case-sensitive match on "Windows" anywhere in the path selects a window
            // load with the base window type; any other path loads a level with shading.
            int index = startLevel.String.IndexOf("Windows", System.StringComparison.Ordinal);
            if (index != -1) {
                this.loadWindowAsync<ni.ui.UIWindowBaseObject>(startLevel, timeout);
            }
            else {
                this.loadLevelAsync(startLevel, timeout);
            }
        }
    }

    public class SceneLoadedEvent : ni.events.AbstractEvent {
        public SceneLoadedEvent() {
        }
    }

    public class LoadSceneEvent : ni.events.AbstractEvent {
        /// <summary>
        /// True on the event fired when loading starts, false on the one fired when it finishes.
        /// </summary>
        public readonly bool isStarted = false;

        public LoadSceneEvent(bool isStarted) {
            this.isStarted = isStarted;
        }
    }

    public class BeforeLevelUnLoadedEvent : ni.events.AbstractEvent {
        public BeforeLevelUnLoadedEvent() {
        }
    }
}
