// Stands in for Unity's UnityEngine.Events.UnityEvent: listeners called in the order added.
namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private UnityAction myListeners;

        public void AddListener(UnityAction call) => myListeners += call;
        public void Invoke() => myListeners?.Invoke();
    }
}
