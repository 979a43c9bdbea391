/*
 * Wraps a UI Text component, added to the element's own GameObject when it is constructed, and
 * passes each property straight through to it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ni.ui.std
{
    /// <summary>A label: its text and look.</summary>
    public class TextStd : ObjectStd
    {
        private readonly Text myText;

        public TextStd(string name)
        {
            _init(name);
            // All five properties below forward to this component, and TextStd stores no value of
            // its own.
            myText = gameObject.AddComponent<Text>();
        }

        public string text { get => myText.text; set => myText.text = value; }
        public Color color { get => myText.color; set => myText.color = value; }
        public Font font { get => myText.font; set => myText.font = value; }
        public int fontSize { get => myText.fontSize; set => myText.fontSize = value; }
        public TextAnchor alignment { get => myText.alignment; set => myText.alignment = value; }
    }
}
