/*
 * Stores debug settings as key/value pairs in a JSON text file in the game's data folder, and
 * scopes every key to the current build version. The first getter or setter call lazily loads the
 * file through getSerializer, and a missing file counts as an empty object. Typed getters return
 * the caller's default when a key is absent; the number getters also return it when the stored
 * text does not parse. Setters write into the in-memory serializer and, unless told otherwise,
 * rewrite the whole file at once.
 */
using App;
using ni.utils.math;
using Tweening;
using UnityEngine;
using ni.serialization;
using ni.utils.json;

namespace ni.utils.debug {
    public static class DebugConfig {
        /// <summary>
        /// Parsed config shared by every accessor; while it is null, getSerializer treats the
        /// config as not yet loaded.
        /// </summary>
        private static JsonSerializer mySerializer;
        /// <summary>
        /// Backing cache for filePath, built on first access.
        /// </summary>
        private static string _filePath;
        
        /// <summary>
        /// Reads the file, or uses "{}" when it does not exist, and parses it into the shared
        /// serializer. A parse or validation failure is reported to the error manager and rethrown
        /// as LoadException.
        /// </summary>
        public static void load() {
            TextFile outFile = new TextFile(filePath);
            string outText;
            // A missing file is not an error: parsing "{}" gives an empty config, so every getter
            // returns its default.
            if (!outFile.FileExists()) {
                Debug.Log("File " + filePath + " is not exists");
                outText = "{}";
            } else {
                outText = outFile.ReadAll().Trim();
            }
    
            // Reuses an existing serializer instance on reload rather than creating a new one.
            if (mySerializer == null) {
                mySerializer = new JsonSerializer();
            }
            // The LoadException thrown on a failed validate is caught by the catch below as well,
            // so both failure paths register the exception and throw a fresh LoadException.
            try {
                mySerializer.unSerialize(outText);
                if (!mySerializer.validate()) {
                    throw new LoadException("Error while unserializing debug config");
                }
            } catch (System.Exception e) {
                GameContext.errorManager.registerException(e, "");
                throw new LoadException("Error while unserializing debug config");
            }
        }
    
        /// <summary>
        /// Writes the serializer's full contents over the file, so it must follow a load, which any
        /// getter or setter triggers.
        /// </summary>
        public static void save() {
            TextFile s = new TextFile(filePath);
            s.WriteAll(mySerializer.serialize());
        }
    
        /// <summary>
        /// load assigns mySerializer before parsing, so a load that throws still leaves it
        /// non-null, and later calls do not retry the load.
        /// </summary>
        private static JsonSerializer getSerializer() {
            if (mySerializer == null) {
                load();
            }
            return mySerializer;
        }
        
        /// <summary>
        /// Path is the data folder plus "/debugConfig.txt", computed once and then cached.
        /// </summary>
        private static string filePath {
            get {
                if (string.IsNullOrEmpty(_filePath)) {
                    _filePath = GameContext.getDataFolderPath() + "/debugConfig.txt";
                }
                return _filePath;
            }
        }
    
        /// <summary>
        /// Every key gets this suffix, so values saved under one build are invisible to another:
        /// key "godMode" with build version B becomes "godMode{B}".
        /// </summary>
        private static string getBuildVersion() {
            return "{" + GameContext.buildVersion + "}";
        }
        
        public static bool getBool(string key, bool defaultValue = false) {
            key += getBuildVersion();
            
            // A null node means the versioned key is absent, and the default is returned.
            JSONNode o = getSerializer().getJSONNode(key);
            if (o != null) {
                return bool.Parse(o.Value.ToLower());
            }
            return defaultValue;
        }
    
        public static void setBool(string key, bool value, bool autosave = true) {
            key += getBuildVersion();
            
            // Stores under the versioned key; passing autosave false lets a caller batch several
            // sets and call save once.
            getSerializer().add(key, value);
            if (autosave) {
                save();
            }
        }
    
        public static string getString(string key, string defaultValue = "") {
            key += getBuildVersion();
            
            JSONNode o = getSerializer().getJSONNode(key);
            if (o != null) {
                return o.Value;
            }
            return defaultValue;
        }
    
        public static void setString(string key, string value, bool autosave = true) {
            key += getBuildVersion();
            
            getSerializer().add(key, value);
            if (autosave) {
                save();
            }
        }
        
        public static int getInt(string key, int defaultValue = 0) {
            key += getBuildVersion();
            
            JSONNode o = getSerializer().getJSONNode(key);
            int outVal;
            // The default is returned both when the key is missing and when TryParse rejects its
            // text.
            if (o != null && NIMathUtils.TryParse(o.Value, out outVal)) {
                return outVal;
            }
            return defaultValue;
        }
    
        public static void setInt(string key, int value, bool autosave = true) {
            key += getBuildVersion();
    
            getSerializer().add(key, value);
            if (autosave) {
                save();
            }
        }
        
        public static float getFloat(string key, float defaultValue = 0.0f) {
            key += getBuildVersion();
            
            JSONNode o = getSerializer().getJSONNode(key);
            float outVal;
            // Same fallback as getInt: the default is returned when the key is missing or the text
            // does not parse as a float.
            if (o != null && NIMathUtils.TryParse(o.Value, out outVal)) {
                return outVal;
            }
            return defaultValue;
        }
    
        public static void setFloat(string key, float value, bool autosave = true) {
            key += getBuildVersion();
            
            getSerializer().add(key, value);
            if (autosave) {
                save();
            }
        }
    }
}
