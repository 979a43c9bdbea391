using ni.events;
using ni.game.logic;
using UnityEngine;

namespace Tweening
{
    /// <summary>
    ///     The game's shared services: logging, error reporting and the event router, the editors' modes, the level's
    ///     clock and the game's data folder.
    /// </summary>
    public static partial class GameContext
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
    }
}
