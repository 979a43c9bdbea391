/*
 * Shows a text tooltip over the level and stretches its multipart background to the text's height.
 */
using System;

using ni.ui;
using ni.game.based.text;

using Tweening;

/**
* @brief Editor Object Info Popup by object on level.
**/
namespace EditorWindows
{
    public class ObjectInfoPopup : UIWindowBase
    {
        private Multiline myInfoMultline;
        private TextObjectTMP myInfoText;

        protected override void onCreated()
        {
            base.onCreated();

            myInfoMultline = getChildByName<Multiline>("InfoMultiline");
            myInfoText = getChildByName<TextObjectTMP>("InfoText");
        }

        /// <summary>
        /// Sets the text, then sizes multiline part 2 to the text's height and moves the text and
        /// the background by amounts based on the new window height. Both moves are added to the
        /// current positions, not set.
        /// </summary>
        public void SetInfoText(string text)
        {
            if(myInfoText != null)
            {
                myInfoText.setTextAsIs(text);

                if(myInfoMultline != null)
                {
                    var bounds = myInfoText.getBounds();
                    myInfoMultline.setPartHeight(2, bounds.size.y);
                    myInfoMultline.applyModifications();
                    ComponentUtils.addPositionY(myInfoText.transform, -myInfoMultline.getWindowHeight() / 2.0f);
                    ComponentUtils.addPositionY(myInfoMultline.transform, myInfoMultline.getWindowHeight() + 0.32f);
                }
            }
        }
    }
}
