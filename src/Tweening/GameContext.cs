using ni.events;
using ni.game.logic;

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

        private static readonly Logger myLogger = new Logger(null);

        /// <summary>The logger of a channel; null gives the general, untagged one.</summary>
        public static Logger getLogger(LogLevel level)
        {
            return level == null ? myLogger : level.getLogger();
        }
    }
}
