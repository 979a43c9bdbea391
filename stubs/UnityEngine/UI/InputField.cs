// Stands in for Unity's UnityEngine.UI.InputField: its text; setting it tells the onValueChanged listeners.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : MonoBehaviour
    {
        private string myText = "";

        public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();

        public string text
        {
            get => myText;
            set
            {
                if (value == myText)
                    return;
                myText = value ?? "";
                onValueChanged.Invoke(myText);
            }
        }

        public class OnChangeEvent : UnityEvent<string>
        {
        }
    }
}
