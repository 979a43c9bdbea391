using System;
using System.Collections.Generic;
using System.IO;
using App;
using Audio;
using EditorEvents2;
using ni.events;
using ni.game.based;
using ni.game.logic;
using ni.logic.profile;
using ni.ui;
using ni.ui.shortcuts;
using ni.utils.str;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tweening
{
    /// <summary>
    ///     The game's shared services: logging, error reporting and the event router; the entity engine, the job
    ///     processors and the places objects go; the players' profiles, the game modes (the "wells": newbie, expert,
    ///     relax), the texts of the language, the resources and the sounds; the windows, shortcuts, screen mode, levels
    ///     and descriptors; the editors' modes, the level's clock and the game's data folder.
    /// </summary>
    public static class GameContext
    {
        public static readonly ErrorManager errorManager = new ErrorManager();
        public static readonly EventRouter eventRouter = new EventRouter();
        /// <summary>The logic variables of the game being played.</summary>
        public static readonly LogicManager logicManager = new LogicManager();
        /// <summary>The logic variables kept whatever is played (modes, last level).</summary>
        public static readonly LogicManager globalLogicManager = new LogicManager();

        /// <summary>The version of this build of the game.</summary>
        public static string buildVersion => Application.version;

        /// <summary>The company's and the game's names, as the locale gives them (the application's until then).</summary>
        public static string COMPANY_NAME;
        public static string PRODUCT_NAME;

        private static readonly Logger myLogger = new Logger(null);
        private static long myLastId;
        private static bool myAllowDebugManagers = true;
        private static bool myEditorMode;
        private static bool myMeshEditorMode;
        private static float myLevelStartTime;

        public static void initAppAttributes()
        {
            COMPANY_NAME = Application.companyName;
            PRODUCT_NAME = Application.productName;
        }

        /// <summary>The logger of a channel (null gives the general, untagged one); none while logs are off.</summary>
        public static Logger getLogger(LogLevel level)
        {
            if (!myAllowDebugManagers)
            {
                return null;
            }
            return level == null ? myLogger : level.getLogger();
        }

        /// <summary>Turns the logs on or off (the debug options' "Enable Logs").</summary>
        public static void setAllowDebugManagers(bool isAllowed)
        {
            myAllowDebugManagers = isAllowed;
        }

        public static bool isAllowDebugManagers()
        {
            return myAllowDebugManagers;
        }

        /// <summary>Whether the level (or window) editor is on: levels load for editing, the gameplay's own UI stays off.</summary>
        public static bool isEditorMode()
        {
            return myEditorMode;
        }

        public static void setEditorMode(bool isEditorMode)
        {
            myEditorMode = isEditorMode;
        }

        /// <summary>Whether the mesh-animator editor is on and takes the mouse.</summary>
        public static bool isMeshEditorMode()
        {
            return myMeshEditorMode;
        }

        public static void setMeshEditorMode(bool isMeshEditorMode)
        {
            myMeshEditorMode = isMeshEditorMode;
        }

        /// <summary>Starts the level's clock; it runs on gameplay time, so it stands while the gameplay is paused.</summary>
        public static void startLevelTime()
        {
            myLevelStartTime = GameTime.RealtimeSinceStartupForGameplay();
        }

        /// <summary>The milliseconds of gameplay since the level started.</summary>
        public static float getLevelTime()
        {
            return (GameTime.RealtimeSinceStartupForGameplay() - myLevelStartTime) * 1000f;
        }

        /// <summary>The game's own folder for what it writes (saves, logs, the debug config, the editor's undo levels).</summary>
        public static string getDataFolderPath()
        {
            return Application.persistentDataPath;
        }

        /// <summary>The camera the scene is seen through (the one the host made).</summary>
        public static Camera getCamera()
        {
            return Camera.main;
        }

        public static bool hasCamera()
        {
            return Camera.main != null;
        }

        /// <summary>A new id, above every earlier one (of this run and, being time based, of earlier runs).</summary>
        public static long nextId()
        {
            myLastId = System.Math.Max(myLastId + 1, System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerMillisecond);
            return myLastId;
        }

        public static readonly EntityEngine entityEngine = new EntityEngine();

        /// <summary>The job processors: one on real time, one on gameplay time (held while the gameplay is paused).</summary>
        public static readonly FrameJobProcessor jobProcessor = new FrameJobProcessor(false, onJobException);
        public static readonly FrameJobProcessor gameplayProcessor = new FrameJobProcessor(true, onJobException);
        /// <summary>The jobs run off the main thread (saves), and those of the network; each on its own thread, started by the boot.</summary>
        public static readonly AsyncJobProcessor asyncProcessor = new AsyncJobProcessor(onJobException);
        public static readonly AsyncJobProcessor networkProcessor = new AsyncJobProcessor(onJobException);

        /// <summary>Whether a text field has the keys: shortcuts keep off meanwhile.</summary>
        public static bool TEXT_INPUT_MODE => InputFieldObject.isAnyFocused();

        public static readonly CursorManager cursorManager = new CursorManager();

        /// <summary>Advances the game time and runs the jobs that are due; called once a frame.</summary>
        public static void updateTasks()
        {
            GameTime.UpdateDeltaTime(Time.realtimeSinceStartup);
            jobProcessor.Update();
            gameplayProcessor.Update();
        }

        private static void onJobException(Exception exception)
        {
            errorManager.registerException(exception);
        }

        /// <summary>
        ///     Puts the object at the root of the game's objects, kept when scenes are unloaded (the windows and holders
        ///     the game makes once and keeps).
        /// </summary>
        public static void addObject(BaseObject baseObject)
        {
            addPersistentObject(baseObject);
        }

        /// <summary>Puts the object at the root of the scene, kept when levels and windows are unloaded.</summary>
        public static void addPersistentObject(BaseObject baseObject)
        {
            baseObject.Parent = null;
            UnityEngine.Object.DontDestroyOnLoad(baseObject.gameObject);
        }

        /// <summary>Puts the object at the root of the current level's scene: it goes when the level is unloaded.</summary>
        public static void addToCurrentLevel(BaseObject baseObject)
        {
            baseObject.Parent = null;
            SceneManager.MoveGameObjectToScene(baseObject.gameObject, SceneManager.GetActiveScene());
        }

        public static bool isDestroyed(BaseObject baseObject)
        {
            return baseObject == null || !baseObject.isAlive();
        }

        private static ni.core.BaseBootManager myBootManager;

        /// <summary>The boot manager: the game's application object.</summary>
        public static ni.core.BaseBootManager getApp()
        {
            return myBootManager;
        }

        public static void setBootManager(ni.core.BaseBootManager bootManager)
        {
            myBootManager = bootManager;
        }

        /// <summary>The players' profiles, kept in the Saves folder of the game's own data folder.</summary>
        public static readonly UserProfile userProfile = new UserProfile(Path.Combine(getDataFolderPath(), "Saves"));
        public static readonly LocalizationManager locale = new LocalizationManager();
        public static readonly ResourceManager resourceManager = new ResourceManager();
        public static readonly AudioManager audioManager = new AudioManager();

        // The game modes in order, each with its rules: timed (best times, stars by time), and whether work may be
        // given to the workers not yet free (counted among all those not locked).
        private static readonly List<Str> myWells = new List<Str>();
        private static readonly List<bool> myWellTimeModes = new List<bool>();
        private static readonly List<bool> myWellMultiModes = new List<bool>();
        private static Str myGameMode;

        /// <summary>Adds a game mode at its place in the order.</summary>
        public static void createPlayer(int index, Str name, bool isTimeMode, bool isMulti)
        {
            myWells.Insert(index, name);
            myWellTimeModes.Insert(index, isTimeMode);
            myWellMultiModes.Insert(index, isMulti);
        }

        public static int getWellCount()
        {
            return myWells.Count;
        }

        public static Str getWellName(int index)
        {
            return myWells[index];
        }

        /// <summary>The game mode played (the prefix of the player's progress kept in the profile); null until one is set.</summary>
        public static Str gameMode()
        {
            return myGameMode;
        }

        public static int getGameModeIndex()
        {
            return myWells.IndexOf(myGameMode);
        }

        /// <summary>Sets the game mode played (written to the player's profile when asked) and tells it (ExtraLockResetEvent).</summary>
        public static void setWell(Str mode, bool save)
        {
            myGameMode = mode;
            if (save)
            {
                userProfile.putStringValue(SystemStrings.str_gameplayMode.String, mode.String);
                userProfile.save(false);
            }
            eventRouter.fireEvent(new ExtraLockResetEvent());
        }

        public static bool isTimeMode()
        {
            int index = getGameModeIndex();
            return index >= 0 && myWellTimeModes[index];
        }

        public static bool getSimulationMode()
        {
            int index = getGameModeIndex();
            return index >= 0 && myWellMultiModes[index];
        }

        // Made on first use: they listen on the event router and reach the other services.
        private static ShortcutManager myShortcutManager;
        private static DisplayManager myScreenManager;
        private static LevelManager myLevelManager;

        public static readonly GameObjectDescriptorManager gameObjectDescriptorManager = new GameObjectDescriptorManager();

        public static ShortcutManager shortcutManager => myShortcutManager ??= new ShortcutManager();
        public static DisplayManager screenManager => myScreenManager ??= new DisplayManager();
        public static LevelManager levelManager => myLevelManager ??= new LevelManager();

        public static readonly WindowManager windowManager = new WindowManager();
    }
}
