// Stands in for Unity's UnityEngine.Resources: assets read from the files under Assets/Resources/ (from the current directory),
// found by path without extension, any letter case; an asset loaded twice is the same object while it is in use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Reads the asset files straight from disk with no import step, unlike Unity. Any image loaded
    /// as a Sprite gives one covering the whole texture with a centred pivot, whatever its import
    /// settings. A font keeps only its name, with the file's data unread. A prefab comes without
    /// its scripts. Fewer image and audio formats are known than in Unity, so .exr, .tif or
    /// tracker-module files give null.
    /// </summary>
    public static class Resources
    {
        private const string Root = "Assets/Resources";
        private static readonly string[] myTextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".yaml", ".html", ".htm", ".fnt" };
        private static readonly string[] myImageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif" };
        private static readonly string[] myFontExtensions = { ".ttf", ".otf" };
        private static readonly string[] myAudioExtensions = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };
        /// <summary>By file, and whether a sprite (an image file gives a Texture2D or a Sprite).</summary>
        private static readonly Dictionary<(string, bool), WeakReference<Object>> myLoaded = new Dictionary<(string, bool), WeakReference<Object>>();
        private static Font myArial;

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            string dir = directory(Path.GetDirectoryName(path));
            if (dir == null)
                return null;
            string name = Path.GetFileName(path);
            foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                if (string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase))
                {
                    Object asset = loadFile(file, systemTypeInstance);
                    if (asset != null)
                        return asset;
                }
            return null;
        }

        /// <summary>The assets of the type in a folder and its subfolders, or the one a file path names.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = directory(path);
            if (dir == null)
            {
                T one = Load<T>(path);
                return one != null ? new[] { one } : Array.Empty<T>();
            }
            var found = new List<T>();
            foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                if (loadFile(file, typeof(T)) is T asset)
                    found.Add(asset);
            return found.ToArray();
        }

        public static Object GetBuiltinResource(Type type, string path)
        {
            // Only Arial.ttf, asked for as a Font, gives an object here. Every other built-in
            // resource gives null, whereas Unity has more of them.
            if (type == typeof(Font) && path == "Arial.ttf")
                return myArial ??= new Font("Arial");
            return null;
        }

        /// <summary>The asset is let go: a later Load reads it anew.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var entry in myLoaded.ToArray())
                if (entry.Value.TryGetTarget(out Object o) && ReferenceEquals(o, assetToUnload))
                    myLoaded.Remove(entry.Key);
        }

        /// <summary>Lets go of the assets nothing holds any more.</summary>
        public static void UnloadUnusedAssets()
        {
            // Runs synchronously, forcing a garbage collection and returning nothing. Unity's
            // UnloadUnusedAssets returns an AsyncOperation.
            GC.Collect();
            foreach (var entry in myLoaded.ToArray())
                if (!entry.Value.TryGetTarget(out Object o) || !o)
                    myLoaded.Remove(entry.Key);
        }

        /// <summary>The folder under Assets/Resources, matched without regard to case; null if there is none.</summary>
        private static string directory(string relative)
        {
            string dir = Root;
            if (!Directory.Exists(dir))
                return null;
            foreach (string part in (relative ?? "").Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string exact = Path.Combine(dir, part);
                dir = Directory.Exists(exact) ? exact
                    : Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
                if (dir == null)
                    return null;
            }
            return dir;
        }

        private static Object loadFile(string file, Type type)
        {
            var key = (file, type == typeof(Sprite));
            if (myLoaded.TryGetValue(key, out var weak) && weak.TryGetTarget(out Object cached) && cached)
                return type.IsInstanceOfType(cached) ? cached : null;
            Object asset = read(file, type);
            if (asset != null)
                myLoaded[key] = new WeakReference<Object>(asset);
            return asset;
        }

        private static Object read(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            if (myImageExtensions.Contains(ext))
            {
                if (type == typeof(Sprite))
                {
                    Texture2D texture = (Texture2D)loadFile(file, typeof(Texture2D));
                    return texture == null ? null : Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
                return type.IsAssignableFrom(typeof(Texture2D)) ? Texture2D.fromFile(File.ReadAllBytes(file), name) : null;
            }
            if (myTextExtensions.Contains(ext) && type.IsAssignableFrom(typeof(TextAsset)))
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            if (myFontExtensions.Contains(ext) && type.IsAssignableFrom(typeof(Font)))
                return new Font(name);
            if (myAudioExtensions.Contains(ext) && type.IsAssignableFrom(typeof(AudioClip)))
                return AudioClip.fromFile(File.ReadAllBytes(file), name);
            if (ext == ".prefab" && type.IsAssignableFrom(typeof(GameObject)))
                return PrefabAsset.read(file);
            return null;
        }
    }
}
