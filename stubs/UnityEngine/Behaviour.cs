// Stands in for Unity's UnityEngine.Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool myEnabled = true;

        public bool enabled
        {
            get => myEnabled;
            set
            {
                if (value == myEnabled)
                    return;
                bool was = isActiveAndEnabled;
                myEnabled = value;
                if (was != isActiveAndEnabled && this is MonoBehaviour mb)
                    mb.activeChanged(!was);
            }
        }

        public bool isActiveAndEnabled => myEnabled && gameObject != null && gameObject.activeInHierarchy;
    }
}
