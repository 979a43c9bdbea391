/*
 * Wraps a JSONObject tree with typed add and get calls, nested object and array helpers, and
 * loading from files or resources. The serializers returned by addObject, getObject and the Array
 * helpers wrap nodes inside this tree, so writes through them land in the tree this one later
 * serializes. Getters return a caller-supplied default when a key is missing, and the
 * bool-returning overloads also report whether the key was present. The static factories try a
 * loose file under Assets/Resources first and then a Unity TextAsset resource.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using App;
using ni.utils.json;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ni.serialization {
    public class JsonSerializer : ISerializer {
        /// <summary>
        /// Root node that this serializer reads and writes; unSerialize replaces it wholesale, and
        /// it is null when parsing produced nothing.
        /// </summary>
        private JSONObject myObject;
        /// <summary>
        /// Default parent folder for resource paths that are given without one.
        /// </summary>
        private static readonly Str str_Common = Str.create("Common");

        public JsonSerializer(JSONObject jsonObject) {
            myObject = jsonObject;
        }

        public JsonSerializer() {
            myObject = new JSONObject();
        }

        public bool containsKey(string key) {
            return myObject.containsKey(key);
        }

        /// <summary>
        /// A null value throws ParseException instead of being stored as a JSON null.
        /// </summary>
        public void add(string key, Str value) {
            if (value == null)
                throw new ParseException("Value must be not null, key == " + key);
            myObject.Add(key, new JSONString(value.String));
        }

        public void add(string key, string value) {
            if (value == null)
                throw new ParseException("Value must be not null, key == " + key);
            myObject.Add(key, new JSONString(value));
        }

        /// <summary>
        /// A non-float value whose text NIMathUtils.TryParse accepts as a long is stored as
        /// JSONLong, so int 7 becomes long 7. Anything else goes through Convert.ToSingle and is
        /// stored as a float. A null value throws at GetType.
        /// </summary>
        public void add(string key, IComparable value) {
            long result;
            if (value.GetType() != typeof(float) && NIMathUtils.TryParse(value.ToString(), out result))
                add(key, result);
            else
                add(key, Convert.ToSingle(value));
        }

        /// <summary>
        /// Creates an empty child object under key and returns a serializer over it, so items added
        /// through the result appear in this tree.
        /// </summary>
        public JsonSerializer addObject(string key) {
            var jsonObject = new JSONObject();
            myObject.Add(key, jsonObject);
            return new JsonSerializer(jsonObject);
        }

        /// <summary>
        /// Attaches the other serializer's root node under key and returns that same serializer.
        /// </summary>
        public JsonSerializer addObject(string key, JsonSerializer objSerializer) {
            myObject.Add(key, objSerializer.myObject);
            return objSerializer;
        }

        public void add(string key, float value) {
            myObject.Add(key, new JSONNumber(value));
        }

        public void add(string key, double value) {
            myObject.Add(key, new JSONNumber(value));
        }

        public void add(string key, int value) {
            myObject.Add(key, new JSONLong(value));
        }

        public void add(string key, long value) {
            myObject.Add(key, new JSONLong(value));
        }

        public void add(string key, bool value) {
            myObject.Add(key, new JSONBool(value));
        }

        public void remove(string key) {
            myObject.Remove(key);
        }

        /// <summary>
        /// Collects children by integer index and stops at the first index whose lookup yields
        /// null.
        /// </summary>
        public List<JSONNode> getNodes() {
            var jsonNodeList = new List<JSONNode>();
            var index = 0;
            while (true) {
                var node = myObject[index];
                if (node != null) {
                    jsonNodeList.Add(node);
                    ++index;
                }
                else {
                    break;
                }
            }

            return jsonNodeList;
        }

        public IEnumerator getKeys() {
            return myObject.getKeys();
        }

        /// <summary>
        /// Reads the value as text and chooses the number type by the presence of a dot: "12"
        /// becomes long 12 and "1.5" becomes float 1.5. Text that fails its parse throws
        /// NotImplementedException.
        /// </summary>
        public object getValue(string key) {
            var s = (string) myObject[key];
            if (s.IndexOf(".") == -1) {
                long result;
                if (NIMathUtils.TryParse(s, out result))
                    return result;
            }
            else {
                float result;
                if (NIMathUtils.TryParse(s, out result))
                    return result;
            }

            throw new NotImplementedException("ask jdoe how to implement");
        }

        /// <summary>
        /// A missing key yields defaultValue; a present one goes through the node's explicit float
        /// conversion.
        /// </summary>
        public float getFloat(string key, float defaultValue = 0.0f) {
            var jsonNode = myObject.getValue(key);
            return jsonNode == null ? defaultValue : (float) jsonNode;
        }

        /// <summary>
        /// When the key is missing, sets defaultValue and returns false; otherwise reads the value
        /// and returns true.
        /// </summary>
        public bool _getFloat(string key, out float value, float defaultValue = 0.0f) {
            var jsonNode = myObject.getValue(key);
            if (jsonNode == null) {
                value = defaultValue;
                return false;
            }
            value = (float) jsonNode;
            return true;
        }
        
        /// <summary>
        /// Both the stored value and the default pass through NIMathUtils.roundXdigits with 2
        /// digits.
        /// </summary>
        public float getFloatRounded2(string key, float defaultValue = 0.0f) {
            var jsonNode = myObject.getValue(key);
            return jsonNode == null ? NIMathUtils.roundXdigits(defaultValue, 2) : NIMathUtils.roundXdigits((float)jsonNode, 2);
        }
        
        public bool _getFloatRounded2(string key, out float value, float defaultValue = 0.0f) {
            var jsonNode = myObject.getValue(key);
            if (jsonNode == null)
            {
                value = NIMathUtils.roundXdigits(defaultValue, 2);
                return false;
            }
            value = NIMathUtils.roundXdigits((float) jsonNode, 2);
            return true;
        }
        
        public double getDouble(string key, double defaultValue = 0.0) {
            var jsonNode = myObject.getValue(key);
            return jsonNode == null ? defaultValue : (double) jsonNode;
        }

        public int getInt(string key, int defaultValue = 0) {
            var jsonNode = myObject.getValue(key);
            return jsonNode == null ? defaultValue : (int) jsonNode;
        }

        public bool getInt(string key, out int value, int defaultValue = 0) {
            var jsonNode = myObject.getValue(key);
            if (jsonNode == null) {
                value = defaultValue;
                return false;
            }
            value = (int) jsonNode;
            return true;
        }

        public long getLong(string key, long defaultValue = 0) {
            var jsonNode = myObject.getValue(key);
            return jsonNode == null ? defaultValue : (long) jsonNode;
        }

        public bool getLong(string key, out long value, long defaultValue = 0) {
            var jsonNode = myObject.getValue(key);
            if (jsonNode == null) {
                value = defaultValue;
                return false;
            }
            value = (long) jsonNode;
            return true;
        }

        public bool getBool(string key, bool defaultValue = false) {
            var jsonNode = myObject.getValue(key);
            return jsonNode == null ? defaultValue : (bool) jsonNode;
        }

        public bool getBool(string key, out bool value, bool defaultValue = false) {
            var jsonNode = myObject.getValue(key);
            if (jsonNode == null) {
                value = defaultValue;
                return false;
            }
            value = (bool) jsonNode;
            return true;
        }

        public JSONNode getJSONNode(string key) {
            return myObject.getValue(key);
        }

        /// <summary>
        /// Uses the indexer rather than getValue; a present value that is not an object fails the
        /// JSONObject cast.
        /// </summary>
        public JsonSerializer getObject(string key) {
            var jsonNode = myObject[key];
            return jsonNode == null ? null : new JsonSerializer((JSONObject) jsonNode);
        }

        public bool hasKey(string key) {
            return myObject.getValue(key) != null;
        }

        /// <summary>
        /// A missing key yields Str.Empty rather than null.
        /// </summary>
        public Str getStr(string key) {
            var jsonNode = myObject.getValue(key);
            if (jsonNode == null)
                return Str.Empty;
            return Str.create((string) jsonNode);
        }

        public Str getStr(string key, Str defaultValue) {
            var jsonNode = myObject.getValue(key);
            if (jsonNode == null)
                return defaultValue;
            return Str.create((string) jsonNode);
        }

        public bool getStr(string key, out Str value, Str defaultValue) {
            var jsonNode = myObject.getValue(key);
            if (jsonNode == null) {
                value = defaultValue;
                return false;
            }
            value = Str.create((string) jsonNode);
            return true;
        }

        public string getString(string key, string defaultValue = "") {
            var jsonNode = myObject.getValue(key);
            return jsonNode == null ? defaultValue : (string) jsonNode;
        }

        /// <summary>
        /// A missing key gives an empty string, which Enum.Parse rejects with ArgumentException
        /// just as it rejects unknown names.
        /// </summary>
        public T getEnum<T>(string key) {
            return (T) Enum.Parse(typeof(T), getString(key));
        }

        public bool getString(string key, out string value, string defaultValue = "") {
            var jsonNode = myObject.getValue(key);
            if (jsonNode == null) {
                value = defaultValue;
                return false;
            }
            value = (string) jsonNode;
            return true;
        }

        /// <summary>
        /// Attaches a new array when none is given and returns a wrapper for appending items to it.
        /// </summary>
        public Array addArray(string key, JSONArray array = null) {
            if (array == null)
                array = new JSONArray();
            myObject.Add(key, array);
            return new Array(array);
        }

        /// <summary>
        /// Returns null both when the key is missing and when its value is not a JSONArray.
        /// </summary>
        public Array getArray(string key) {
            var jsonArray = myObject[key] as JSONArray;
            return jsonArray == null ? null : new Array(jsonArray);
        }

        /// <summary>
        /// Indents with four spaces, while serializeWithoutIndent produces compact text.
        /// </summary>
        public string serialize() {
            return myObject.ToString(new StringBuilder(), "    ").ToString();
        }

        public string serializeWithIndent(string indent) {
            return myObject.ToString(new StringBuilder(), indent).ToString();
        }

        public string serializeWithoutIndent() {
            return myObject.ToString(new StringBuilder()).ToString();
        }

        /// <summary>
        /// Replaces the root with the parse result cast to JSONObject, discarding anything added
        /// before.
        /// </summary>
        public void unSerialize(string text) {
            myObject = (JSONObject) JSON.Parse(text);
        }

        /// <summary>
        /// Reports whether a root object is currently held.
        /// </summary>
        public bool validate() {
            return myObject != null;
        }

        /// <summary>
        /// Loads filePath through create, which throws FileNotFoundException for a missing file,
        /// then lets obj read from the result.
        /// </summary>
        public static TSerializable unSerialize<TSerializable>(string filePath, TSerializable obj)
            where TSerializable : ISerializable {
            var filePath1 = create(filePath);
            obj.unSerialize(filePath1);
            return filePath1.myObject != null ? obj : default(TSerializable);
        }

        /// <summary>
        /// With safe set, a missing file returns null instead of throwing; text that parses to no
        /// object also returns null.
        /// </summary>
        public static JsonSerializer create(string filePath, bool safe = false) {
            var textFile = new TextFile(filePath);
            if (!textFile.FileExists()) {
                if (safe)
                    return null;
                throw new FileNotFoundException("Cannot find file: " + filePath);
            }
            var text = textFile.ReadAll();
            var serializer = new JsonSerializer();
            serializer.unSerialize(text);
            return serializer.myObject == null ? null : serializer;
        }

        /// <summary>
        /// Treats filePath as a resource path under Common and resolves it through
        /// createFromTextFile before handing it to obj.
        /// </summary>
        public static TSerializable unSerializeAsText<TSerializable>(string filePath, TSerializable obj)
            where TSerializable : ISerializable {
            var fileFromTextFile = createFromTextFile(Str.create(filePath));
            obj.unSerialize(fileFromTextFile);
            return fileFromTextFile.myObject != null ? obj : default(TSerializable);
        }

        public static JsonSerializer createFromText(string text) {
            var serializer = new JsonSerializer();
            serializer.unSerialize(text);
            return serializer.myObject == null ? null : serializer;
        }

        public static JsonSerializer createFromTextFile(Str resPath, bool mustExist = true) {
            return createFromTextFile(str_Common, resPath, mustExist);
        }

        public static JsonSerializer createFromTextFile(Str parentPath, Str resPath, bool mustExist = true) {
            return createFromTextFile(parentPath.String, resPath.String, mustExist);
        }

        /// <summary>
        /// Looks first for the loose file Assets/Resources/&lt;res&gt;.txt and then for a TextAsset
        /// through Resources.Load, which takes no extension. Example: parent Common and res
        /// levels/l1 try Assets/Resources/Common/levels/l1.txt, then resource Common/levels/l1. A
        /// null parentPath uses resPath alone. If both lookups fail, mustExist decides between
        /// throwing FileNotFoundException and returning null.
        /// </summary>
        public static JsonSerializer createFromTextFile(string parentPath, string resPath, bool mustExist = true) {
            var res = parentPath == null ? resPath : parentPath + "/" + resPath;
            JsonSerializer serializer = null;
            serializer = create("Assets/Resources/" + res + ".txt", true);
            if (serializer != null)
                return serializer;

            var textAsset = Resources.Load<TextAsset>(res);
            if (textAsset == null) {
                if (mustExist)
                    throw new FileNotFoundException("Cannot find file: " + res);
                return null;
            }

            return createFromText(textAsset.text);
        }

        public static bool exists(Str resPath) {
            return exists(str_Common, resPath);
        }

        public static bool exists(string resPath) {
            return exists(str_Common.String, resPath);
        }

        public static bool exists(Str parentPath, Str resPath) {
            return exists(parentPath.String, resPath.String);
        }

        /// <summary>
        /// Mirrors the two lookups of createFromTextFile without parsing, so true does not promise
        /// that the file holds valid JSON.
        /// </summary>
        public static bool exists(string parentPath, string resPath) {
            var path = parentPath == null ? resPath : parentPath + "/" + resPath;
            if (System.IO.File.Exists("Assets/Resources/" + path + ".txt"))
                return true;
            if (Resources.Load<TextAsset>(path) != null)
                return true;
            return false;
        }

        /// <summary>
        /// View over a JSONArray whose item helpers wrap elements of the same tree.
        /// </summary>
        public class Array {
            private readonly JSONArray myArray;

            public Array(JSONArray array) {
                myArray = array;
            }

            public JSONArray getJSONArray() {
                return myArray;
            }

            /// <summary>
            /// Appends a new empty object and returns a serializer that writes into it.
            /// </summary>
            public JsonSerializer addItem() {
                var jsonObject = new JSONObject();
                myArray.Add(jsonObject);
                return new JsonSerializer(jsonObject);
            }

            public JsonSerializer addItem(JsonSerializer objectSerializer) {
                var jsonObject = objectSerializer.myObject;
                myArray.Add(jsonObject);
                return objectSerializer;
            }

            /// <summary>
            /// Items must be objects; any other node type fails the JSONObject cast.
            /// </summary>
            public JsonSerializer getItem(int index) {
                return new JsonSerializer((JSONObject) myArray[index]);
            }

            /// <summary>
            /// Removes the item at index and wraps the removed node, which must be an object.
            /// </summary>
            public JsonSerializer removeItem(int index) {
                return new JsonSerializer((JSONObject) myArray.Remove(index));
            }

            public JSONNode getNode(int index) {
                return myArray[index];
            }

            public int size() {
                return myArray.Count;
            }
        }
    }
}
