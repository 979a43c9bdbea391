using System;

namespace ni.core
{
    /// <summary>The options the application was started with (on its command line).</summary>
    public static class ApplicationSettings
    {
        private const string OPTION_USE_COMMON_RESOURCES = "-useCommonResources";

        /// <summary>Whether resources are read from the common folder rather than the locale's (started with -useCommonResources).</summary>
        public static bool useCommonResourcesOption()
        {
            return Array.IndexOf(Environment.GetCommandLineArgs(), OPTION_USE_COMMON_RESOURCES) >= 0;
        }
    }
}
