// Stands in for Unity's UnityEngine.Application: the running player's paths and settings.
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Application
    {
        public static string dataPath => "Assets";
        public static string persistentDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), productName);
        public static string productName => "Rescue Team";
        /// <summary>Unity's default, the project naming no company.</summary>
        public static string companyName => "DefaultCompany";
        /// <summary>The version of the running program (the host's assembly).</summary>
        public static string version => Assembly.GetEntryAssembly()?.GetName().Version?.ToString();
        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;
    }
}
