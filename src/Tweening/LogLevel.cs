namespace Tweening
{
    /// <summary>
    ///     A logging channel; each one hands out its own logger, which tags the messages with the channel name.
    /// </summary>
    public class LogLevel
    {
        public static readonly LogLevel core = new LogLevel("core");
        public static readonly LogLevel debug = new LogLevel("debug");
        public static readonly LogLevel player = new LogLevel("player");
        public static readonly LogLevel error = new LogLevel("error");
        public static readonly LogLevel window = new LogLevel("window");
        public static readonly LogLevel db = new LogLevel("db");
        public static readonly LogLevel logicManager = new LogLevel("logicManager");

        private readonly Logger myLogger;

        private LogLevel(string name)
        {
            myLogger = new Logger(name);
        }

        public Logger getLogger()
        {
            return myLogger;
        }
    }
}
