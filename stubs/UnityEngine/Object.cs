// Stands in for Unity's UnityEngine.Object: the base of scene objects and assets; a destroyed one compares equal to null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int myNextId;
        private readonly int myInstanceId = ++myNextId;
        private string myName = "";
        internal bool myDestroyed;

        public virtual string name { get => myName; set => myName = value; }

        /// <summary>Destroys at the end of the frame, or after t seconds of game time.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj)
                PlayerLoop.destroyLater(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
                obj.destroyNow();
        }

        /// <summary>Keeps a root GameObject when scenes are unloaded: it moves to the first scene, which is never unloaded.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                SceneManagement.SceneManager.MoveGameObjectToScene(go, SceneManagement.SceneManager.GetSceneAt(0));
        }

        internal virtual void destroyNow() => myDestroyed = true;

        /// <summary>Clones a GameObject with its children and components (fields copied), or a component's whole GameObject.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
                throw new ArgumentException("Instantiate: only a GameObject or a component can be cloned here");
            GameObject copy = source.cloneTree(parent);
            if (original is GameObject)
                return copy as T;
            return copy.myComponents[source.myComponents.IndexOf((Component)(Object)original)] as T;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in GameObject.myAll)
                if (!go.myDestroyed && go.activeInHierarchy)
                    foreach (Component c in go.myComponents)
                        if (type.IsInstanceOfType(c))
                            found.Add(c);
            return found.ToArray();
        }

        private static bool isNull(Object o) => o is null || o.myDestroyed;

        public static implicit operator bool(Object o) => !isNull(o);

        public static bool operator ==(Object x, Object y)
        {
            if (x is null || y is null)
                return isNull(x) && isNull(y);
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && myDestroyed;
        public override int GetHashCode() => myInstanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";
    }
}
