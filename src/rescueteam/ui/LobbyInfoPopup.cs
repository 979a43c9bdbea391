/*
 * Lobby tip popup with its own title style and background texture, fixed indents and centered text
 * wrapped at width 200. It is laid out unrotated and then tilted -5 degrees about Z.
 */
namespace rescueteam.ui
{
    using ni.game.based.text;
    using ni.ui;
    using ni.utils.str;
    using UnityEngine;

    public class LobbyInfoPopup : InfoPopupBase
    {
        protected override void createControls()
        {
            base.createControls();
            myTitleHolder.Text.setFontStyle(str_TitleTextStyle);
        }

        private static readonly Str str_TitleTextStyle = Str.create("ArialBoldBrown23");
        private Str myBackTexture = Str.create("Textures/ui/lobby/tip3");

        public override void initialize(int showTimeout, int hideTimeout, float showTweenDuration)
        {
            initBackInfo(myBackTexture);
            // The horizontal and vertical indents are set before base initialization, alongside
            // the background.
            setHorizontalIndent(0.36f);
            setVerticalIndent(0.4f);

            base.initialize(showTimeout, hideTimeout, showTweenDuration);
        }

        public void setTexts(string text)
        {
            // The width limit is set before the text and alignment, so the following
            // applyAlignment and layout work from the wrapped, centered text.
            myTitleHolder.Text.myFitToWidth = 200;
            myTitleHolder.Text.setText(text);
            myTitleHolder.Text.setAlignment(NITextAlignmentOptions.Center);
            myTitleHolder.applyAlignment();
            layout();
        }

        public override void layout()
        {
            // Rotation is reset to zero so base.layout measures an untilted popup; the -5 degree
            // tilt is applied again afterwards.
            transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            base.layout();
            transform.localRotation = Quaternion.Euler(0f, 0f, -5f);
        }
    }
}
