/*
 * Loads Unity resources for the current locale, with a shared Common fallback, and caches them as
 * handles in two ResourceCache instances. Every lookup goes through one static stub whose type and
 * path are reset just before each dictionary access. GetResource checks the locale cache, then
 * Common, then loads from the locale folder, then the Common folder. As a last step it tries the
 * numbered variants of a path ending in _N. Unloading clears both caches and releases the tracked
 * textures, and the export methods write a resource's pixels or bytes to disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EditorEvents2;
using ni.game.based;
using ni.utils.str;
using Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

namespace App
{
    /// <summary>
    /// Manages game resources, including setting the locale text.
    /// </summary>
    public class ResourceManager
    {
        /// <summary>
        /// Reused as the lookup key for every cache access, so each use must set both type and path
        /// immediately before touching a dictionary.
        /// </summary>
        private static readonly ResourceStub myResourceStub = new ResourceStub();

        /// <summary>
        /// The static str_Common is initialized before any instance field, so this cache gets its
        /// locale name despite the declaration order.
        /// </summary>
        private readonly ResourceCache myCommonLocaleRes = new ResourceCache(str_Common);

        private static readonly Str str_Common = Str.create("Common");

        public ResourceManager()
        {
            GameContext.getLogger(LogLevel.core)?.log("blue", "ResManager is up");
        }

        /// <summary>
        /// Stores the handle under the requested type and path. Textures whose name contains
        /// "levelback" are also tracked, so ReleaseResources unloads them.
        /// </summary>
        private void AddToCache<TResource>(ResourceCache locale, Str resPath, ResourceHandle<TResource> resource) where TResource : Object
        {
            myResourceStub.SetType(typeof(TResource));
            myResourceStub.SetPath(resPath);
            locale.myPreloadedResources[myResourceStub] = resource;

            Texture2D texture2D = resource.GetObject() as Texture2D;
            if (texture2D != null && texture2D.name.Contains("levelback"))
            {
                locale.myResources.Add(texture2D);
            }
        }

        public void UnloadUnused()
        {
            // Tracked assets are released first, then Unity unloads anything no longer referenced
            // and a garbage collection runs.
            GameContext.locale.GetLocaleId().ReleaseResources();
            myCommonLocaleRes.ReleaseResources();

            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        public void UnloadSprite(Str resPath)
        {
            // The handle is fetched before the entries are removed from both caches; otherwise the
            // asset to unload would be lost.
            ResourceHandle<Sprite> cached = TryGetCached<Sprite>(GameContext.locale.GetLocaleId(), resPath) ?? TryGetCached<Sprite>(myCommonLocaleRes, resPath);
            myResourceStub.SetType(typeof(Sprite));
            myResourceStub.SetPath(resPath);
            GameContext.locale.GetLocaleId().myPreloadedResources.Remove(myResourceStub);
            myCommonLocaleRes.myPreloadedResources.Remove(myResourceStub);

            if (cached != null)
            {
                Resources.UnloadAsset(cached.GetObject());
            }
        }


        /// <summary>
        /// Returns null on a miss; a cached entry of a different handle type raises
        /// InvalidCastException.
        /// </summary>
        private ResourceHandle<TResource> TryGetCached<TResource>(ResourceCache locale, Str resPath) where TResource : Object
        {
            myResourceStub.SetType(typeof(TResource));
            myResourceStub.SetPath(resPath);
            locale.myPreloadedResources.TryGetValue(myResourceStub, out var result);
            try
            {
                return (ResourceHandle<TResource>) result;
            }
            catch (InvalidCastException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Loads every asset under &lt;locale&gt;/&lt;resPath&gt; from Resources rather than the
        /// cache, and caches each one as resPath_i. For "maps/map" with three assets, the paths are
        /// maps/map_0, maps/map_1 and maps/map_2.
        /// </summary>
        public ResourceHandle<TResource>[] LoadAllFromCache<TResource>(ResourceCache locale, Str resPath) where TResource : Object
        {
            TResource[] resource = UnityEngine.Resources.LoadAll<TResource>(locale.GetLocale().String + "/" + resPath.String);
            ResourceHandle<TResource>[] result = new ResourceHandle<TResource>[resource.Length];

            for (int i = 0; i < resource.Length; i++)
            {
                TResource res = resource[i];
                Str newResPath = Str.create(resPath.String + "_" + i);
                ResourceHandle<TResource> sharedResource = new ResourceHandle<TResource>(res, newResPath);
                AddToCache(locale, newResPath, sharedResource);

                result[i] = sharedResource;
            }

            return result;
        }

        /// <summary>
        /// Falls back to Common only when the locale folder yields no assets at all.
        /// </summary>
        public ResourceHandle<TResource>[] LoadAllAssets<TResource>(Str resPath) where TResource : Object
        {
            ResourceCache locale = GameContext.locale.GetLocaleId();

            ResourceHandle<TResource>[] result = LoadAllFromCache<TResource>(locale, resPath);

            if (result.Length == 0)
            {
                //try loading from Common
                return LoadAllFromCache<TResource>(myCommonLocaleRes, resPath);
            }

            return result;
        }

        public ResourceHandle<TResource> GetCached<TResource>(ResourceCache locale, Str resPath) where TResource : Object
        {
            return TryGetCached<TResource>(locale, resPath);
        }

        public ResourceHandle<TResource> GetCommonResource<TResource>(Str resPath) where TResource : Object
        {
            ResourceHandle<TResource> localeResult = TryGetCached<TResource>(myCommonLocaleRes, resPath);
            if (localeResult == null)
            {
                TResource resource = UnityEngine.Resources.Load<TResource>("Common/" + resPath.String);
                if (resource == null)
                {
                    // Unlike GetResource, a missing common resource throws instead of returning
                    // null.
                    throw new ValidationException("Cannot load common resource: " + resPath);
                }

                localeResult = new ResourceHandle<TResource>(resource, resPath);
                AddToCache(myCommonLocaleRes, resPath, localeResult);
            }

            return localeResult;
        }

        public ResourceHandle<TResource> GetResource<TResource>(Str resPath) where TResource : Object
        {
            return LoadResource<TResource>(resPath, 0);
        }

        /// <summary>
        /// nestedCall is 0 on the first call and 1 on the single retry after variants are loaded,
        /// which stops any further recursion.
        /// </summary>
        private ResourceHandle<TResource> LoadResource<TResource>(Str resPath, int nestedCall) where TResource : Object
        {
            ResourceCache locale = GameContext.locale.GetLocaleId();

            if (locale == null || locale.GetLocale().String.Length == 0)
            {
                throw new LoadException("locale == null || locale.Length == 0 ===> " + resPath);
            }

            ResourceHandle<TResource> result = GetCached<TResource>(locale, resPath);
            if (result == null)
            {
                result = GetCached<TResource>(myCommonLocaleRes, resPath);
            }

            if (result == null)
            {
                TResource res = UnityEngine.Resources.Load<TResource>(locale.GetLocale().String + "/" + resPath);
                if (res == null)
                {
                    // Switching the cache here stores the handle in the cache of the folder it was
                    // actually found in.
                    locale = myCommonLocaleRes;
                    res = UnityEngine.Resources.Load<TResource>("Common/" + resPath);
                }

                if (res != null)
                {
                    result = new ResourceHandle<TResource>(res, resPath);
                    AddToCache(locale, resPath, result);
                }
            }

            //load variants ex: map_0.jpg, map_1.jpg, etc
            if (result == null)
            {
                if (nestedCall == 1)
                {
                    return null;
                }

                // Example: "maps/map_1" gives lastSlashIndex 4 and lastDashIndex 8, so the prefix
                // is "maps" and fileName is "map". Loading all of "maps/map" caches maps/map_0,
                // maps/map_1 and so on, and the retry then finds maps/map_1 in the cache.
                int lastSlashIndex = resPath.String.LastIndexOf("/");
                int lastDashIndex = resPath.String.LastIndexOf("_");

                // A path with no slash, or whose last underscore comes before the last slash, gets
                // no variant lookup and the method returns null.
                if (lastSlashIndex != -1 && lastDashIndex != -1 && lastDashIndex > lastSlashIndex)
                {
                    string resPathPrefix = resPath.String.Substring(0, lastSlashIndex);
                    lastSlashIndex++;
                    string fileName = resPath.String.Substring(lastSlashIndex, lastDashIndex - lastSlashIndex);

                    Str resPath1 = Str.create(resPathPrefix + "/" + fileName);
                    ResourceHandle<TResource>[] count = LoadAllAssets<TResource>(resPath1);
                    if (count.Length > 0)
                    {
                        try
                        {
                            result = LoadResource<TResource>(resPath, 1);
                        }
                        catch (StackOverflowException e)
                        {
                            GameContext.errorManager.registerException(e, "");
                            throw e;
                        }
                    }
                }
            }

            return result;
        }

        public void SaveAsPng(Str resName, string outputPath)
        {
            Texture2D encodedTexture = CreateReadableTexture(resName);
            byte[] pngData = ImageConversion.EncodeToPNG(encodedTexture);
            System.IO.File.WriteAllBytes(outputPath, pngData);
            BaseObject.destroy(encodedTexture, 0.0f);
        }

        public void SaveAsJpg(Str resName, string outputPath)
        {
            Texture2D encodedTexture = CreateReadableTexture(resName);
            // 100 is the highest quality EncodeToJPG accepts.
            byte[] pngData = ImageConversion.EncodeToJPG(encodedTexture, 100);
            System.IO.File.WriteAllBytes(outputPath, pngData);
            BaseObject.destroy(encodedTexture, 0.0f);
        }

        /// <summary>
        /// Copies every pixel of the sprite's whole texture, which must be readable for GetPixels,
        /// into a new ARGB32 texture without mipmaps. The copy belongs to the caller, which
        /// destroys it after encoding.
        /// </summary>
        private Texture2D CreateReadableTexture(Str resName)
        {
            Sprite sprite = GetResource<Sprite>(resName).GetObject();
            Texture2D tex0 = sprite.texture;
            Texture2D tex = new Texture2D(tex0.width, tex0.height, TextureFormat.ARGB32, false);

            tex.SetPixels(0, 0, tex0.width, tex0.height, tex0.GetPixels());
            tex.Apply();

            return tex;
        }

        public void ExportTextAsset(Str res, string path)
        {
            byte[] bytes = GetResource<TextAsset>(res).GetObject().bytes;
            // Any existing file is deleted first so the new file holds exactly the asset's bytes;
            // BinaryWriter writes the array raw, without a length prefix.
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            FileStream fs = File.Create(path);
            new BinaryWriter(fs).Write(bytes);
            fs.Close();
        }
    }
}
