// Stands in for Unity's UnityEngine.SystemInfo: the machine as System.Environment sees it; no graphics device.
using System;
using System.Runtime.InteropServices;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>
        /// Built from the machine and user names, not from hardware identifiers as in Unity.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName + "-" + Environment.UserName;
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => RuntimeInformation.OSArchitecture.ToString();
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string graphicsDeviceVendor => "";
        public static string graphicsDeviceName => "Null Device";
        public static GraphicsDeviceType graphicsDeviceType => GraphicsDeviceType.Null;
        public static string graphicsDeviceVersion => "";
        public static int graphicsMemorySize => 0;
        public static int graphicsShaderLevel => 0;
        public static bool graphicsMultiThreaded => false;
        public static int maxTextureSize => 16384;
        public static OperatingSystemFamily operatingSystemFamily =>
            OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX
            : OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystemFamily.Other;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>
        /// Fixed at 0, while Unity reports the processor's frequency in MHz.
        /// </summary>
        public static int processorFrequency => 0;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }
}
