// Stands in for Unity's UnityEngine.Component: something attached to a GameObject.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject myGameObject;

        public GameObject gameObject => myGameObject;
        public Transform transform => myGameObject?.transform;

        public override string name
        {
            get => myGameObject != null ? myGameObject.name : base.name;
            set { if (myGameObject != null) myGameObject.name = value; else base.name = value; }
        }

        public T GetComponent<T>() => myGameObject.GetComponent<T>();

        internal override void destroyNow()
        {
            if (myDestroyed)
                return;
            if (this is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            if (this is MonoBehaviour mb && mb.isActiveAndEnabled)
                mb.activeChanged(false);
            release();
            myGameObject.myComponents.Remove(this);
        }

        /// <summary>Marks this destroyed (OnDestroy for an awoken behaviour).</summary>
        internal virtual void release()
        {
            myDestroyed = true;
        }

        /// <summary>Copies the game's fields (not the stand-in's bookkeeping) onto a clone, as Instantiate does.</summary>
        internal void copyFieldsTo(Component target)
        {
            // Every writable instance field is copied here, serialized or not, and its references
            // are left unchanged; Unity's Instantiate copies only serialized fields and points
            // references inside the cloned tree at the copies.
            for (Type t = GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly)
                        f.SetValue(target, f.GetValue(this));
        }
    }
}
