using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace App
{
    /// <summary>
    ///     File-system helpers of the editor and debug tools: path parts, file search, opening a file in the desktop's
    ///     own program.
    /// </summary>
    public static class FileExplorerLauncher
    {
        /// <summary>The folder part of a path, with forward slashes; null when the path has none.</summary>
        public static string getDirectoryName(string path) => Path.GetDirectoryName(path)?.Replace('\\', '/');

        public static string getFileNameWithoutExtension(string path) => Path.GetFileNameWithoutExtension(path);

        /// <summary>Adds to files the paths, with forward slashes, of the files under folder that match the pattern.</summary>
        public static void collectFiles(List<string> files, string folder, string pattern, SearchOption option)
        {
            if (!Directory.Exists(folder))
                return;
            foreach (string file in Directory.GetFiles(folder, pattern, option))
                files.Add(file.Replace('\\', '/'));
        }

        /// <summary>Opens a file in the program the desktop associates with it (a folder in its file browser).</summary>
        public static void openFile(string path)
        {
            try
            {
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogWarning("Can't open " + path + ": " + e.Message);
            }
        }

        /// <summary>The name with the first letter of each word in upper case.</summary>
        public static string titlelize(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            char[] chars = name.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
                if (i == 0 || chars[i - 1] == ' ' || chars[i - 1] == '_')
                    chars[i] = char.ToUpperInvariant(chars[i]);
            return new string(chars);
        }
    }
}
