// Stands in for Unity's UnityEngine.Events.UnityEvent<T0>: listeners of one argument, called in the order added.
namespace UnityEngine.Events
{
    public class UnityEvent<T0>
    {
        private UnityAction<T0> myListeners;

        public void AddListener(UnityAction<T0> call) => myListeners += call;
        public void Invoke(T0 arg0) => myListeners?.Invoke(arg0);
    }
}
