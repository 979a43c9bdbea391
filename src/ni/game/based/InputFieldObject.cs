using Audio;
using ni.game.based.text;
using ni.serialization;
using ni.ui;
using Tweening;
using UnityEngine;

namespace ni.game.based
{
    /// <summary>
    ///     A one-line text field shown by its "Text" child: a click on its box (myWindowWidth x myWindowHeight)
    ///     gives it the keys; it takes the printable keys (Shift for capitals) up to its character limit,
    ///     Backspace takes the last character off, Return ends the edit.
    /// </summary>
    public class InputFieldObject : BaseObject
    {
        private static InputFieldObject myFocused;

        private string myText = string.Empty;
        private int myCharacterLimit;
        private ActionCallback myOnValueChangedDelegate;
        private ActionCallback myOnEndEditDelegate;

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            base._unSerializeImpl(serializer, false);
            BoxCollider box = ComponentUtils.getOrCreateComponent<BoxCollider>(this);
            box.size = new Vector3(serializer.getFloat("myWindowWidth", 1f), serializer.getFloat("myWindowHeight", 1f), 0f);
            registerHoverCollider(box);
            if (callOnCreate)
            {
                onCreated();
            }
        }

        protected override void onCreated()
        {
            base.onCreated();
            addLBClickListener(delegate { myFocused = this; });
            listenEvents<KeyDownEvent>(onKeyDown);
        }

        /// <summary>Whether a field has the keys (GameContext.TEXT_INPUT_MODE).</summary>
        public static bool isAnyFocused()
        {
            return myFocused != null && myFocused.isActiveDeeply();
        }

        public string getText()
        {
            return myText;
        }

        public void setText(string text)
        {
            myText = text ?? string.Empty;
            TextObjectTMP textObject = getChildByName<TextObjectTMP>("Text");
            if (textObject != null)
            {
                textObject.setTextAsIs(myText);
            }
        }

        /// <summary>The most characters typing may give (0: no limit).</summary>
        public void setCharacterLimit(int limit)
        {
            myCharacterLimit = limit;
        }

        /// <summary>Whether the field's font has the character: printable Latin, and Cyrillic А to я (no ё).</summary>
        public bool isCharExistsInFont(char c)
        {
            return c >= ' ' && c <= '~' || c >= 'А' && c <= 'я';
        }

        public void setOnValueChangedDelegate(ActionCallback onValueChanged)
        {
            myOnValueChangedDelegate = onValueChanged;
        }

        public void setOnEndEditDelegate(ActionCallback onEndEdit)
        {
            myOnEndEditDelegate = onEndEdit;
        }

        /// <summary>The text typed changed (told to the value delegate).</summary>
        protected virtual void onValueChanged()
        {
            if (myOnValueChangedDelegate != null)
            {
                myOnValueChangedDelegate();
            }
        }

        private void onKeyDown(KeyDownEvent evt)
        {
            if (myFocused != this || !isActiveDeeply())
            {
                return;
            }
            KeyCode key = evt.myKeyCode;
            if (key == KeyCode.Return || key == KeyCode.KeypadEnter)
            {
                myFocused = null;
                if (myOnEndEditDelegate != null)
                {
                    myOnEndEditDelegate();
                }
            }
            else if (key == KeyCode.Backspace && myText.Length > 0)
            {
                setText(myText.Substring(0, myText.Length - 1));
                onValueChanged();
            }
            else if (key >= KeyCode.Space && key < KeyCode.Delete && (myCharacterLimit == 0 || myText.Length < myCharacterLimit))
            {
                char c = (char)key;
                setText(myText + (GameContext.windowManager.isAnyShiftPressed() ? char.ToUpperInvariant(c) : c));
                onValueChanged();
            }
        }
    }
}
