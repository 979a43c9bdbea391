// Stands in for Unity's UnityEngine.Transform: a node of the scene tree; world = parent's world * local (position, rotation, scale).
// A RectTransform moved to another parent with its local values kept keeps its anchored position, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        private Transform myParent;
        internal readonly List<Transform> myChildren = new List<Transform>();
        private Vector3 myLocalPosition = Vector3.zero;
        private Quaternion myLocalRotation = Quaternion.identity;
        private Vector3 myLocalScale = Vector3.one;

        internal Transform() { }

        public Transform parent { get => myParent; set => SetParent(value, true); }
        public int childCount => myChildren.Count;
        public Transform GetChild(int index) => myChildren[index];

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (ReferenceEquals(newParent, myParent))
                return;
            for (Transform t = newParent; t != null; t = t.myParent)
                if (t == this)
                {
                    Debug.LogError("Cannot make a transform a child of itself or of its own children.");
                    return;
                }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            Vector2 anchored = this is RectTransform rt ? rt.anchoredPosition : Vector2.zero;
            bool wasActive = gameObject.activeInHierarchy;
            gameObject.myScene = gameObject.scene;
            myParent?.myChildren.Remove(this);
            myParent = newParent;
            myParent?.myChildren.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = myParent == null ? Vector3.one : myParent.lossyScale;
                localScale = new Vector3(div(scale.x, ps.x), div(scale.y, ps.y), div(scale.z, ps.z));
            }
            else if (this is RectTransform r)
                r.anchoredPosition = anchored;
            if (wasActive != gameObject.activeInHierarchy)
                gameObject.activeChanged(!wasActive);
        }

        /// <summary>Hands this one's place in the tree and its local values to a transform that replaces it.</summary>
        internal void moveTo(Transform t)
        {
            t.myLocalPosition = myLocalPosition;
            t.myLocalRotation = myLocalRotation;
            t.myLocalScale = myLocalScale;
            t.myParent = myParent;
            if (myParent != null)
                myParent.myChildren[myParent.myChildren.IndexOf(this)] = t;
            t.myChildren.AddRange(myChildren);
            foreach (Transform child in myChildren)
                child.myParent = t;
            myChildren.Clear();
            myParent = null;
            myDestroyed = true;
        }

        internal void detach()
        {
            myParent?.myChildren.Remove(this);
            myParent = null;
        }

        /// <summary>A child by name, or a path of names below this one ("a/b").</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t.myChildren)
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                if (next == null)
                    return null;
                t = next;
            }
            return t;
        }

        public Vector3 localPosition { get => myLocalPosition; set => myLocalPosition = value; }
        public Quaternion localRotation { get => myLocalRotation; set => myLocalRotation = value; }
        public Vector3 localScale { get => myLocalScale; set => myLocalScale = value; }
        public Vector3 localEulerAngles { get => myLocalRotation.eulerAngles; set => myLocalRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => myParent == null ? myLocalPosition : myParent.TransformPoint(myLocalPosition);
            set => myLocalPosition = myParent == null ? value : myParent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => myParent == null ? myLocalRotation : myParent.rotation * myLocalRotation;
            set => myLocalRotation = myParent == null ? value : Quaternion.Inverse(myParent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Multiplies the scales axis by axis and ignores rotation, unlike Unity, which reads
        /// lossyScale from the world matrix. With a parent scaled (1, 3, 1) and a child turned 90
        /// degrees about z at unit scale, this gives (1, 3, 1), where Unity gives about (3, 1, 1).
        /// SetParent divides by it in the same axis-by-axis way.
        /// </summary>
        public Vector3 lossyScale => myParent == null ? myLocalScale : Vector3.Scale(myParent.lossyScale, myLocalScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(myLocalPosition, myLocalRotation, myLocalScale);
                return myParent == null ? local : myParent.localToWorldMatrix * local;
            }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = myLocalPosition + myLocalRotation * Vector3.Scale(myLocalScale, point);
            return myParent == null ? p : myParent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (myParent != null)
                point = myParent.InverseTransformPoint(point);
            Vector3 p = Quaternion.Inverse(myLocalRotation) * (point - myLocalPosition);
            return new Vector3(div(p.x, myLocalScale.x), div(p.y, myLocalScale.y), div(p.z, myLocalScale.z));
        }

        private static float div(float a, float b) => b == 0f ? 0f : a / b;
    }
}
