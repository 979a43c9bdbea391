using ni.game.based;
using ni.game.based.text;
using ni.ui.tooltip;
using UnityEngine;

namespace ni.ui
{
    /// <summary>
    ///     A text (localized) shown centred over the object it tells about, shifted by the position offset; hidden
    ///     once set up, until shown for an object.
    /// </summary>
    public class InfoTooltip : TooltipBase
    {
        public string myText = string.Empty;
        public Vector3 myPositionOffset;

        private NITextContainer myTextHolder;

        protected override BaseObject getContent()
        {
            myTextHolder = createObject<NITextContainer>();
            myTextHolder.name = "InfoTooltipText";
            myTextHolder.Text.setAlignment(NITextAlignmentOptions.Center);
            return myTextHolder;
        }

        protected override void onSetup(BaseObject tooltipOwner)
        {
            showText();
            setActive(false);
        }

        /// <summary>Shows the text over the object.</summary>
        public void initialize(string text, BaseObject tooltipOwner)
        {
            myText = text;
            showText();
            transform.position = tooltipOwner.transform.position + myPositionOffset;
        }

        private void showText()
        {
            myTextHolder.Text.setText(myText);
            myTextHolder.applyAlignment();
            myTextHolder.transform.localPosition = new Vector3(-myTextHolder.getWindowWidth() / 2f, myTextHolder.getWindowHeight(), 0f);
        }
    }
}
