using ni.game.based.text;
using UnityEngine;

namespace ni.ui
{
    /// <summary>
    ///     A box around a text: as wide as the text and as high as its lines, counted in whole steps of HeightStep;
    ///     the text lies in it at the point its alignment names.
    /// </summary>
    public class NITextContainer : NIContainer
    {
        private TextObjectTMP myText;

        public NITextContainer()
        {
            NeedRepack = false;
        }

        /// <summary>The height of a line: the box is a whole number of these high, one at least.</summary>
        public float HeightStep { get; set; }

        public TextObjectTMP Text
        {
            get
            {
                if (myText == null)
                {
                    myText = createObject<TextObjectTMP>();
                    myText.name = "Text";
                    addChild(myText, Vector3.zero, false);
                }
                return myText;
            }
        }

        /// <summary>Sizes the box to the text and puts the text at its alignment's point of the box.</summary>
        public void initSize()
        {
            float height = Text.getTextHeight();
            if (HeightStep > 0f)
            {
                height = Mathf.Max(1, Mathf.CeilToInt(height / HeightStep - 0.001f)) * HeightStep;
            }
            setWindowWidth(Text.getTextWidth());
            setWindowHeight(height);
            Vector2 pivot = Text.getRectTransform().pivot;
            Text.transform.localPosition = new Vector3(getWindowX() + pivot.x * getWindowWidth(), -getWindowY() - (1f - pivot.y) * height, Text.transform.localPosition.z);
        }

        /// <summary>Applies the text's alignment after the text changed, and sizes the box to it again.</summary>
        public void applyAlignment()
        {
            Text.applyAlignment();
            initSize();
        }

        /// <summary>Its size is the text's, not its children's.</summary>
        public override void layout()
        {
            initSize();
            base.layout();
        }
    }
}
