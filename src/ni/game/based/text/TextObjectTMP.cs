using System;
using System.Text.RegularExpressions;
using ni.serialization;
using ni.utils.str;
using TMPro;
using Tweening;
using UnityEngine;

namespace ni.game.based.text
{
    /// <summary>
    ///     A text in the scene, held by a text mesh: its text (localized, or as is), its font style,
    ///     alignment and darkening, and the size it takes.
    /// </summary>
    public class TextObjectTMP : DisplayObject
    {
        private const string KEY_TEXT = "text";
        private const string KEY_FONT_STYLE = "fontStyle";
        private const string KEY_ALIGNMENT = "alignment";

        /// <summary>Font styles are named font, weight, colour and size: "ArialBoldWhite38_OutlineDarkRed".</summary>
        private static readonly Regex myStyleName = new Regex(@"^[A-Z][a-z]+(Bold)?[A-Za-z]*?(\d+)");

        /// <summary>World units per point of font size (a size 10 line is one unit high).</summary>
        private const float UNITS_PER_POINT = 0.1f;

        private const float DARKEN_FACTOR = 0.5f;

        private TextMeshPro myTextMesh;
        private string myText = string.Empty;
        private Str myFontStyle = Str.Empty;
        private Color myColor = Color.white;
        private bool myIsDarken;

        /// <summary>The widest a line may be, in points of font size (0: no limit): a longer text wraps between words.</summary>
        public float myFitToWidth;

        public TextMeshPro getTextMesh()
        {
            if (myTextMesh == null)
            {
                myTextMesh = GetComponent<TextMeshPro>();
                if (myTextMesh == null)
                {
                    myTextMesh = gameObject.AddComponent<TextMeshPro>();
                }
            }
            return myTextMesh;
        }

        public RectTransform getRectTransform()
        {
            return getTextMesh().rectTransform;
        }

        /// <summary>Shows the text localized (a %key% by the locale), the argument (if any) in its {0}.</summary>
        public void setText(string text, string argument = "")
        {
            myText = text ?? string.Empty;
            string localized = GameContext.locale.Localize(myText);
            // The argument goes in after localization and before wrapping; setTextAsIs neither
            // localizes nor wraps.
            getTextMesh().text = fitToWidth(string.IsNullOrEmpty(argument) ? localized : string.Format(localized, argument));
        }

        /// <summary>Shows the text exactly as given.</summary>
        public void setTextAsIs(string text)
        {
            myText = text ?? string.Empty;
            getTextMesh().text = myText;
        }

        private string fitToWidth(string text)
        {
            if (myFitToWidth <= 0f)
            {
                return text;
            }
            // A character is taken as half the font size wide. A width of 190 at size 38 gives 10
            // characters, never fewer than 1; a longer word keeps a line to itself unbroken.
            int maxChars = Math.Max(1, (int)(myFitToWidth / (getTextMesh().fontSize * 0.5f)));
            var lines = new System.Text.StringBuilder();
            foreach (string paragraph in text.Split('\n'))
            {
                int lineLength = 0;
                foreach (string word in paragraph.Split(' '))
                {
                    if (lineLength > 0)
                    {
                        // The space before the word counts toward the line.
                        bool fits = lineLength + 1 + word.Length <= maxChars;
                        lines.Append(fits ? ' ' : '\n');
                        lineLength = fits ? lineLength + 1 : 0;
                    }
                    lines.Append(word);
                    lineLength += word.Length;
                }
                lines.Append('\n');
            }
            // Drops the newline added after the last paragraph; an empty text stays empty.
            return lines.ToString(0, lines.Length - 1);
        }

        public string getText()
        {
            return getTextMesh().text;
        }

        /// <summary>Applies a named font style: its weight and size.</summary>
        public void setFontStyle(Str styleName)
        {
            myFontStyle = styleName ?? Str.Empty;
            Match match = myStyleName.Match(myFontStyle.String);
            // A name that does not match is still stored, but size and weight stay as they were.
            if (match.Success)
            {
                getTextMesh().fontStyle = match.Groups[1].Success ? FontStyles.Bold : FontStyles.Normal;
                getTextMesh().fontSize = int.Parse(match.Groups[2].Value);
            }
        }

        public void setAlignment(string alignment)
        {
            getTextMesh().alignment = (TextAlignmentOptions)Enum.Parse(typeof(TextAlignmentOptions), alignment);
        }

        public void setAlignment(NITextAlignmentOptions alignment)
        {
            getTextMesh().alignment = (TextAlignmentOptions)alignment;
        }

        /// <summary>Places the text mesh's box so that the object's position is the alignment's anchor.</summary>
        public void applyAlignment()
        {
            RectTransform rect = getRectTransform();
            int alignment = (int)getTextMesh().alignment;
            // TextMeshPro alignment flags: 1 left, 4 right, 256 top, 1024 bottom; any other value
            // centres that axis.
            float x = (alignment & 1) != 0 ? 0f : (alignment & 4) != 0 ? 1f : 0.5f;
            float y = (alignment & 256) != 0 ? 1f : (alignment & 1024) != 0 ? 0f : 0.5f;
            rect.pivot = new Vector2(x, y);
        }

        public void darkenText(bool darken = true)
        {
            myIsDarken = darken;
            applyColor();
        }

        public override void setAlpha(float value)
        {
            myColor.a = value;
            applyColor();
        }

        public override float getAlpha()
        {
            return myColor.a;
        }

        private void applyColor()
        {
            // The stored colour is never darkened itself, so turning darkening off restores it;
            // alpha is never scaled.
            float factor = myIsDarken ? DARKEN_FACTOR : 1f;
            getTextMesh().color = new Color(myColor.r * factor, myColor.g * factor, myColor.b * factor, myColor.a);
        }

        /// <summary>The width of the longest line, in world units.</summary>
        public float getTextWidth()
        {
            int longest = 0;
            foreach (string line in getText().Split('\n'))
            {
                longest = Math.Max(longest, line.Length);
            }
            // Same half-size character estimate as wrapping: 10 characters at size 38 and scale 1
            // give 19 units.
            return longest * getTextMesh().fontSize * UNITS_PER_POINT * 0.5f * transform.lossyScale.x;
        }

        /// <summary>The height of the lines, in world units.</summary>
        public float getTextHeight()
        {
            // An empty text has no lines, not one.
            int lines = getText().Length == 0 ? 0 : getText().Split('\n').Length;
            return lines * getTextMesh().fontSize * UNITS_PER_POINT * transform.lossyScale.y;
        }

        /// <summary>The text's window is the box its lines take, around the alignment's point.</summary>
        public override float getWindowX()
        {
            return -getRectTransform().pivot.x * getTextWidth();
        }

        public override float getWindowY()
        {
            return -(1f - getRectTransform().pivot.y) * getTextHeight();
        }

        public override float getWindowWidth()
        {
            return getTextWidth();
        }

        public override float getWindowHeight()
        {
            return getTextHeight();
        }

        /// <summary>The world box of the text, placed by its alignment.</summary>
        public Bounds getBounds()
        {
            Vector2 pivot = getRectTransform().pivot;
            float width = getTextWidth();
            float height = getTextHeight();
            Vector3 position = transform.position;
            var center = new Vector3(position.x + (0.5f - pivot.x) * width, position.y + (0.5f - pivot.y) * height, position.z);
            return new Bounds(center, new Vector3(width, height, 0f));
        }

        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);
            // The raw text is saved, not the localized one. On load it goes through setText, so
            // text set as is is localized and wrapped then.
            serializer.add(KEY_TEXT, myText);
            if (!Str.isNullOrEmpty(myFontStyle))
            {
                serializer.add(KEY_FONT_STYLE, myFontStyle);
            }
            serializer.add(KEY_ALIGNMENT, getTextMesh().alignment.ToString());
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            // onCreated waits until text and style are set. The style comes before the text so
            // wrapping uses the loaded font size.
            base._unSerializeImpl(serializer, false);
            setFontStyle(serializer.getStr(KEY_FONT_STYLE));
            if (serializer.containsKey(KEY_ALIGNMENT))
            {
                setAlignment(serializer.getString(KEY_ALIGNMENT, string.Empty));
            }
            setText(serializer.getString(KEY_TEXT, string.Empty));
            if (callOnCreate)
            {
                onCreated();
            }
        }
    }
}
