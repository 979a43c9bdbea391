using System;
using System.Collections;
using System.Collections.Generic;
using App;
using Collections;
using Editor;
using ni.animation.mesh;
using ni.game.based;
using ni.serialization;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.animation
{
    /// <summary>
    ///     All animator objects the game knows, by name. The registry (Animation/meshAnimator) lists the data files
    ///     the importer wrote; each data file (…MA.txt) holds objects with their sequences, under one atlas.
    ///     Categories and sequence fps changed in the editor are kept apart, in Config/animatorRegistry.
    /// </summary>
    public static class AnimatorRegistry
    {
        private static readonly Str str_registryPath = Str.create("Animation/meshAnimator");
        private static readonly Str str_overridesPath = Str.create("Config/animatorRegistry");
        private const string overridesFile = "Assets/Resources/Common/Config/animatorRegistry.txt";

        private static readonly List<string> myDataFiles = new List<string>();
        private static readonly KeyValueMap<Str, JsonSerializer> myObjects = new KeyValueMap<Str, JsonSerializer>();
        private static readonly KeyValueMap<Str, JsonSerializer> myPlainObjects = new KeyValueMap<Str, JsonSerializer>();
        private static readonly KeyValueMap<Str, string> myCategories = new KeyValueMap<Str, string>();
        private static readonly Dictionary<string, string> myCategoryOverrides = new Dictionary<string, string>();
        private static readonly Dictionary<string, int> myFPSOverrides = new Dictionary<string, int>();

        /// <summary>Reads the list of data files and the editor's changes of categories and fps.</summary>
        public static void loadRegistry()
        {
            myDataFiles.Clear();
            JsonSerializer registry = JsonSerializer.createFromTextFile(str_registryPath, false);
            JsonSerializer.Array atlases = registry == null ? null : registry.getArray("atlases");
            for (int i = 0; atlases != null && i < atlases.size(); i++)
            {
                myDataFiles.Add(atlases.getItem(i).getString("path"));
            }

            myCategoryOverrides.Clear();
            myFPSOverrides.Clear();
            JsonSerializer overrides = JsonSerializer.createFromTextFile(str_overridesPath, false);
            if (overrides == null)
            {
                return;
            }
            readMap(overrides.getObject("categories"), (key, json) => myCategoryOverrides[key] = json.getString(key));
            readMap(overrides.getObject("fps"), (key, json) => myFPSOverrides[key] = json.getInt(key));
        }

        /// <summary>Reads every data file of the registry and registers its objects, each knowing its file's atlas and format.</summary>
        public static void loadObjectsData()
        {
            for (int i = 0; i < myDataFiles.Count; i++)
            {
                JsonSerializer data = JsonSerializer.createFromTextFile(Str.create(myDataFiles[i] + "MA"), false);
                if (data == null)
                {
                    GameContext.getLogger(LogLevel.debug)?.warn("red", "Cannot find animator data " + myDataFiles[i]);
                    continue;
                }

                JsonSerializer.Array objects = data.getArray("objects");
                for (int j = 0; objects != null && j < objects.size(); j++)
                {
                    JsonSerializer objectJson = objects.getItem(j);
                    if (!objectJson.hasKey("atlas") && data.hasKey("atlas"))
                    {
                        objectJson.add("atlas", data.getString("atlas"));
                    }
                    if (!objectJson.hasKey("format") && data.hasKey("format"))
                    {
                        objectJson.add("format", data.getString("format"));
                    }
                    registerNewObject(objectJson);
                }
            }
        }

        /// <summary>Registers an object under its name (or the given one); a composite saved under the name of a plain object takes its place, the plain one stays for the parts.</summary>
        /// <param name="fromImport">The object comes from the importer, whose objects keep their category under "t"; editors write "category".</param>
        public static void registerNewObject(JsonSerializer objectJson, Str name = null, bool fromImport = true)
        {
            if (name == null)
            {
                name = objectJson.getStr("name");
            }
            myObjects.set(name, objectJson);
            if (!objectJson.getBool("composite"))
            {
                myPlainObjects.set(name, objectJson);
            }
            myCategories.set(name, objectJson.getString(fromImport ? "t" : "category", ""));
        }

        /// <summary>Makes the object of that name from its data, an animator of its format.</summary>
        public static BaseObject createFromResource(Str name, bool gameplayTime = false, bool paused = false, bool callOnCreate = true)
        {
            return createFromResource<BaseObject>(name, gameplayTime, paused, null, callOnCreate);
        }

        /// <summary>Makes the object of that name from its data, as T, or as the given type (a control made of an animator).</summary>
        /// <param name="gameplayTime">It plays in game time, which the game's pause stops, rather than in real time.</param>
        /// <param name="paused">It shows its first frame and stands still until played.</param>
        /// <param name="callOnCreate">The object's onCreated runs once its data is read.</param>
        /// <param name="part">It is a composite's part: made from the plain object of that name, not from a composite that took the name.</param>
        public static T createFromResource<T>(Str name, bool gameplayTime = false, bool paused = false, Type type = null, bool callOnCreate = true, bool part = false) where T : BaseObject
        {
            JsonSerializer objectJson = (part ? myPlainObjects.get(name) : null) ?? getJson(name);
            if (objectJson == null)
            {
                throw new LoadException("Unknown animator object: " + name);
            }
            if (type == null)
            {
                string format = objectJson.getString("format", AnimatorType.meshAnimator.ToString());
                Type formatType = typeof(MeshAnimator).Assembly.GetType(typeof(MeshAnimator).Namespace + "." + char.ToUpper(format[0]) + format.Substring(1));
                type = formatType != null && typeof(T).IsAssignableFrom(formatType) ? formatType : typeof(T);
            }

            T created = BaseObject.createObject<T>(type, false);
            created.unSerialize(objectJson);
            AnimationComponent animation = created.getEntity().GetComponent<AnimationComponent>(AnimationComponent.index);
            animation.SetGameplayTime(gameplayTime);
            animation.SetPause(paused);
            if (callOnCreate)
            {
                created.explicitOnCreated();
            }
            return created;
        }

        /// <summary>The data of an object, null for an unknown name.</summary>
        public static JsonSerializer getJson(Str name)
        {
            return myObjects.get(name);
        }

        /// <summary>Whether the object is known and, when a sequence is named, has it.</summary>
        public static bool isObjectExists(Str name, Str sequenceName = null)
        {
            JsonSerializer objectJson = getJson(name);
            return objectJson != null && (sequenceName == null || getSequenceSerializer(objectJson, sequenceName) != null);
        }

        /// <summary>The data of an object's sequence; for a sequence filmed from several cameras, its first camera.</summary>
        public static JsonSerializer getSequenceSerializer(JsonSerializer objectJson, Str sequenceName)
        {
            JsonSerializer.Array sequences = objectJson.getArray("sequences");
            for (int i = 0; sequences != null && i < sequences.size(); i++)
            {
                string name = sequences.getItem(i).getString("name");
                if (name == sequenceName.String || name.StartsWith(sequenceName.String + "/"))
                {
                    return sequences.getItem(i);
                }
            }
            return null;
        }

        public static Frame readFrame(JsonSerializer.Array frames, int index)
        {
            JsonSerializer data = frames.getItem(index);
            Frame frame = new Frame();
            frame.myPivot = new Vector2(data.getFloat("px"), data.getFloat("py"));
            frame.mySize = new Vector2(data.getFloat("w"), data.getFloat("h"));
            frame.myUV = new Vector2(data.getFloat("u"), data.getFloat("v"));
            frame.myUVSize = new Vector2(data.getFloat("cu"), data.getFloat("cv"));
            frame.myRotated = data.getInt("r") == 1;
            frame.prepare();
            return frame;
        }

        public static string getCategory(Str name)
        {
            string category;
            if (myCategoryOverrides.TryGetValue(name.String, out category))
            {
                return category;
            }
            return myCategories.get(name) ?? "";
        }

        /// <summary>Every category some object is in, sorted.</summary>
        public static List<string> getCategories()
        {
            List<string> categories = new List<string>();
            foreach (KeyValueMap<Str, JsonSerializer>.MapEntry entry in myObjects)
            {
                string category = getCategory(entry.Key);
                if (!categories.Contains(category))
                {
                    categories.Add(category);
                }
            }
            categories.Sort();
            return categories;
        }

        /// <summary>The categories with a name, sorted (objects without one stay out of the editor's lists).</summary>
        public static List<string> getNotEmptyCategories()
        {
            List<string> categories = getCategories();
            categories.Remove("");
            return categories;
        }

        public static List<Str> getTypesForCategory(string category)
        {
            List<Str> names = new List<Str>();
            foreach (KeyValueMap<Str, JsonSerializer>.MapEntry entry in myObjects)
            {
                if (getCategory(entry.Key) == category)
                {
                    names.Add(entry.Key);
                }
            }
            return names;
        }

        public static void setObjectCategoryToRegistry(string name, string category)
        {
            myCategoryOverrides[name] = category;
        }

        public static void removeObjectCategoryFromRegistry(string name)
        {
            myCategoryOverrides.Remove(name);
        }

        /// <summary>The fps the editor set for an object's sequence, -1 when it kept the data's.</summary>
        public static int getFPSFromRegistry(string name, string sequenceName)
        {
            int fps;
            return myFPSOverrides.TryGetValue(name + "/" + sequenceName, out fps) ? fps : -1;
        }

        public static void setFPSToRegistry(string name, string sequenceName, int fps)
        {
            myFPSOverrides[name + "/" + sequenceName] = fps;
        }

        /// <summary>Writes the editor's categories and fps to Config/animatorRegistry.</summary>
        public static void saveRegistry()
        {
            JsonSerializer overrides = new JsonSerializer();
            JsonSerializer categories = overrides.addObject("categories");
            foreach (KeyValuePair<string, string> entry in myCategoryOverrides)
            {
                categories.add(entry.Key, entry.Value);
            }
            JsonSerializer fps = overrides.addObject("fps");
            foreach (KeyValuePair<string, int> entry in myFPSOverrides)
            {
                fps.add(entry.Key, entry.Value);
            }
            new TextFile(overridesFile).WriteAll(overrides.serialize());
        }

        private static void readMap(JsonSerializer map, System.Action<string, JsonSerializer> read)
        {
            if (map == null)
            {
                return;
            }
            IEnumerator keys = map.getKeys();
            while (keys.MoveNext())
            {
                read((string)keys.Current, map);
            }
        }
    }
}
