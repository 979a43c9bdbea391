// Stands in for Unity's prefab assets: a .prefab file in Unity's text form (YAML documents "--- !u!<class> &<fileID>", each
// under its class name) read into a GameObject tree that belongs to no scene: the GameObjects (m_Name, m_IsActive), the parent of
// each Transform (m_Father) and the engine's other components (m_GameObject); scripts, known to Unity by GUID, are not read.
// Instantiate clones the tree into the scene.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    internal static class PrefabAsset
    {
        internal static GameObject read(string file)
        {
            var docs = new List<(string id, string cls, Dictionary<string, string> fields)>();
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.StartsWith("--- "))
                    docs.Add((line.Substring(line.IndexOf('&') + 1).Split(' ')[0], null, new Dictionary<string, string>()));
                else if (docs.Count > 0 && line.Length > 1 && line[0] != ' ' && line.EndsWith(":"))
                    docs[^1] = (docs[^1].id, line.TrimEnd(':'), docs[^1].fields);
                else if (docs.Count > 0 && line.Length > 2 && line.StartsWith("  ") && line[2] != ' ' && line.Contains(':'))
                    docs[^1].fields[line.Substring(2, line.IndexOf(':') - 2)] = line.Substring(line.IndexOf(':') + 1).Trim();
            }
            var objects = new Dictionary<string, GameObject>();
            var transforms = new Dictionary<string, Transform>();
            foreach (var doc in docs)
                if (doc.cls == "GameObject")
                {
                    var go = new GameObject(field(doc.fields, "m_Name"));
                    GameObject.myAll.Remove(go);
                    go.SetActive(field(doc.fields, "m_IsActive") != "0");
                    objects[doc.id] = go;
                }
            foreach (var doc in docs)
                if (objects.TryGetValue(fileId(doc.fields, "m_GameObject"), out GameObject owner))
                {
                    Type type = typeof(GameObject).Assembly.GetType("UnityEngine." + doc.cls);
                    if (doc.cls == "Transform")
                        transforms[doc.id] = owner.transform;
                    else if (type != null && typeof(Component).IsAssignableFrom(type) && !typeof(MonoBehaviour).IsAssignableFrom(type))
                        owner.AddComponent(type);
                }
            GameObject root = null;
            foreach (var doc in docs)
                if (transforms.TryGetValue(doc.id, out Transform t))
                {
                    if (transforms.TryGetValue(fileId(doc.fields, "m_Father"), out Transform father))
                        t.SetParent(father, false);
                    else
                        root = t.gameObject;
                }
            return root;
        }

        private static string field(Dictionary<string, string> fields, string key) => fields.TryGetValue(key, out string v) ? v : "";

        /// <summary>The id of a reference written "{fileID: 123}".</summary>
        private static string fileId(Dictionary<string, string> fields, string key) => field(fields, key).Trim('{', '}').Replace("fileID:", "").Trim();
    }
}
