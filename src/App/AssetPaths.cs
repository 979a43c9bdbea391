/*
 * Supplies fixed project-relative asset locations as static methods. Every path lies under
 * Assets/Resources. The class is abstract, so it is used only through its static members.
 */
using UnityEngine;

namespace App
{
    public abstract class AssetPaths
    {
        public static string LoggerConfigPath() => "Assets/Resources/Common/Config/loggerConfig.txt";

        public static string ConfigFolder() => "Assets/Resources/Common/Config";

        public static string DataFolder() => "Assets/Resources/Common/Data";

        public static string LevelsFolder() => "Assets/Resources/Common/Data/Levels";

        public static string ExtraFolder() => "Assets/Resources/Common/Extra";

        public static string TexturesFolder() => "Assets/Resources/Common/Textures";

        public static string ResourcesFolder() => "Assets/Resources";

        public static string IconsFolder() => "Assets/Resources/Common/Icons";

        /// <summary>
        /// Built from ExtraFolder, so it yields Assets/Resources/Common/Extra/IconsCE and follows
        /// any change to ExtraFolder.
        /// </summary>
        public static string IconsCEFolder() => AssetPaths.ExtraFolder() + "/IconsCE";

        public static string IconsSEFolder() => "Assets/Resources/Common/IconsSE";
    }
}
