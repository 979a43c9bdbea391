using UnityEngine;

namespace Tweening
{
    /// <summary>
    ///     Writes the messages of one channel to Unity's console, tagged with the channel name and
    ///     tinted with a rich-text color ("blue", "red", ...).
    /// </summary>
    public class Logger
    {
        private readonly string myChannel;

        public Logger(string channel)
        {
            myChannel = channel;
        }

        public void log(string message)
        {
            Debug.Log(format(null, message));
        }

        public void log(string color, string message)
        {
            Debug.Log(format(color, message));
        }

        public void warn(string message)
        {
            Debug.LogWarning(format(null, message));
        }

        public void warn(string color, string message)
        {
            Debug.LogWarning(format(color, message));
        }

        public void logError(string color, string message)
        {
            Debug.LogError(format(color, message));
        }

        private string format(string color, string message)
        {
            string text = myChannel == null ? message : "[" + myChannel + "] " + message;
            return color == null ? text : "<color=" + color + ">" + text + "</color>";
        }
    }
}
