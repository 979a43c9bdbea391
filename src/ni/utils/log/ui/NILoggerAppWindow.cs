using System.IO;
using UnityEngine;

namespace ni.utils.log.ui
{
    /// <summary>The game's log console: the folder under the game's own data folder where the logs are collected.</summary>
    public static class NILoggerAppWindow
    {
        public static string getOrCreateLogsDir()
        {
            string dir = Path.Combine(Application.persistentDataPath, "Logs");
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>How many logs the folder holds.</summary>
        public static int collectedLogsCount()
        {
            return Directory.GetFiles(getOrCreateLogsDir()).Length;
        }
    }
}
