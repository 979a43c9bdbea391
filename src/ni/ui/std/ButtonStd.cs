using UnityEngine;
using UnityEngine.UI;

namespace ni.ui.std
{
    /// <summary>A button on a rectangle of one colour; its label is a child TextStd.</summary>
    public class ButtonStd : ObjectStd
    {
        private readonly Button myButton;

        public ButtonStd(string name, Color color)
        {
            _init(name);
            gameObject.AddComponent<Image>().color = color;
            myButton = gameObject.AddComponent<Button>();
        }

        public Button.ButtonClickedEvent onClick => myButton.onClick;
        public ColorBlock colors { get => myButton.colors; set => myButton.colors = value; }

        /// <summary>A disabled button takes no clicks (a label drawn as a button).</summary>
        public bool enabled { get => myButton.enabled; set => myButton.enabled = value; }
    }
}
