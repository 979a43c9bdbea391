// Stands in for Unity's UnityEngine.GameObject: a named node of the scene holding a Transform and other components.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>Every GameObject, in creation order (for Find and FindObjectsOfType; the player loop drops destroyed ones).</summary>
        internal static readonly List<GameObject> myAll = new List<GameObject>();

        internal readonly List<Component> myComponents = new List<Component>();
        private Transform myTransform;
        private bool myActiveSelf = true;
        internal Scene myScene;

        /// <summary>
        /// Any string is kept here, while Unity rejects a tag that the project does not define.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            myScene = SceneManager.GetActiveScene();
            myTransform = new Transform();
            myTransform.myGameObject = this;
            myComponents.Add(myTransform);
            myAll.Add(this);
        }

        public Transform transform => myTransform;
        public bool activeSelf => myActiveSelf;
        public bool activeInHierarchy => myActiveSelf && (myTransform.parent is null || myTransform.parent.gameObject.activeInHierarchy);
        internal Scene scene => myTransform.parent is null ? myScene : myTransform.parent.gameObject.scene;

        public void SetActive(bool value)
        {
            if (value == myActiveSelf)
                return;
            bool was = activeInHierarchy;
            myActiveSelf = value;
            if (was != activeInHierarchy)
                activeChanged(!was);
        }

        /// <summary>Sends Awake/OnEnable (becoming active) or OnDisable to the behaviours of this object and its active children.</summary>
        internal void activeChanged(bool active)
        {
            foreach (Component c in myComponents.ToArray())
                if (c is MonoBehaviour mb && !mb.myDestroyed)
                    mb.activeChanged(active);
            foreach (Transform child in myTransform.myChildren.ToArray())
                if (child.gameObject.myActiveSelf)
                    child.gameObject.activeChanged(active);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null)
                    AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.myGameObject = this;
            if (c is Transform t)
            {
                if (myTransform.GetType() == componentType)
                    return myTransform;
                myTransform.moveTo(t);
                myComponents[0] = myTransform = t;
                return t;
            }
            myComponents.Add(c);
            if (c is MonoBehaviour mb)
            {
                MonoBehaviour.myAll.Add(mb);
                if (activeInHierarchy)
                    mb.activeChanged(true);
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in myComponents)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in myComponents)
                if (c is T t)
                    found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            collect(found, includeInactive);
            return found.ToArray();
        }

        private void collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            found.AddRange(GetComponents<T>());
            foreach (Transform child in myTransform.myChildren)
                child.gameObject.collect(found, includeInactive);
        }

        /// <summary>The first active GameObject with this name, or with this path of names ("a/b/c").</summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in myAll)
            {
                if (go.myDestroyed || !go.activeInHierarchy)
                    continue;
                Transform t = go.transform;
                int i = path.Length - 1;
                while (i >= 0 && t != null && t.name == path[i])
                {
                    t = t.parent;
                    i--;
                }
                if (i < 0 && (!name.StartsWith("/") || t == null))
                    return go;
            }
            return null;
        }

        internal override void destroyNow()
        {
            if (myDestroyed)
                return;
            if (activeInHierarchy)
                activeChanged(false);
            sendDestroy();
            myTransform.detach();
        }

        private void sendDestroy()
        {
            foreach (Transform child in myTransform.myChildren.ToArray())
                child.gameObject.sendDestroy();
            foreach (Component c in myComponents.ToArray())
                c.release();
            myDestroyed = true;
        }

        internal GameObject cloneTree(Transform parent)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, myActiveSelf = false };
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in myComponents)
                if (!(c is Transform))
                    c.copyFieldsTo(copy.AddComponent(c.GetType()));
            foreach (Transform child in transform.myChildren)
                child.gameObject.cloneTree(copy.transform);
            copy.SetActive(myActiveSelf);
            return copy;
        }
    }
}
