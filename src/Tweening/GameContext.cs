using ni.events;
using ni.game.logic;
using UnityEngine;

namespace Tweening
{
    /// <summary>
    ///     The game's shared services: logging, error reporting and the event router.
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

        private static readonly Logger myLogger = new Logger(null);
        private static long myLastId;

        /// <summary>The logger of a channel; null gives the general, untagged one.</summary>
        public static Logger getLogger(LogLevel level)
        {
            return level == null ? myLogger : level.getLogger();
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
