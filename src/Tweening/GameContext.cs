using ni.events;

namespace Tweening
{
    /// <summary>
    ///     The game's shared services: logging, error reporting and the event router.
    /// </summary>
    public static partial class GameContext
    {
        public static readonly ErrorManager errorManager = new ErrorManager();
        public static readonly EventRouter eventRouter = new EventRouter();

        private static readonly Logger myLogger = new Logger(null);

        /// <summary>The logger of a channel; null gives the general, untagged one.</summary>
        public static Logger getLogger(LogLevel level)
        {
            return level == null ? myLogger : level.getLogger();
        }
    }
}
