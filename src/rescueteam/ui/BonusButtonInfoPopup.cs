/*
 * Info popup for a bonus button: a fixed title font style, a fixed background texture and a setter
 * for its single text.
 */
namespace rescueteam.ui
{
    using ni.game.based.text;
    using ni.ui;
    using ni.utils.str;

    public class BonusButtonInfoPopup : InfoPopupBase
    {
        protected override void createControls()
        {
            base.createControls();
            myTitleHolder.Text.setFontStyle(str_TitleTextStyle);
        }

        private static readonly Str str_TitleTextStyle = Str.create("BrushtypeSemiboldBoldYellow31_OutlineDarkRed");
        private Str myBackTexture = Str.create("Textures/ui/level/messagebarbg2");

        public override void initialize(int showTimeout, int hideTimeout, float showTweenDuration)
        {
            // The background texture is set before the base initialization runs.
            initBackInfo(myBackTexture);
            base.initialize(showTimeout, hideTimeout, showTweenDuration);
        }

        /// <summary>
        /// The text is set first, then alignment is reapplied, then layout runs, so each step works
        /// from the new text.
        /// </summary>
        public void setTexts(string text)
        {
            myTitleHolder.Text.setText(text);
            myTitleHolder.applyAlignment();
            layout();
        }
    }
}
