using ni.game.based.text;
using ni.ui;
using UnityEngine;

namespace rescueteam.ui
{
    /// <summary>The speech balloon of the face tutorial box: its text, and a size that follows the text.</summary>
    public class FaceTutorialPopup : UIWindowBaseObject
    {
        public void setText(string text)
        {
            getChildByName<TextObjectTMP>("text").setText(text);
        }

        /// <summary>
        /// Size of the text child. FaceTutorialBox uses its height to lift the balloon above the
        /// face.
        /// </summary>
        public Vector2 getSize()
        {
            TextObjectTMP text = getChildByName<TextObjectTMP>("text");
            return new Vector2(text.getWindowWidth(), text.getWindowHeight());
        }
    }
}
