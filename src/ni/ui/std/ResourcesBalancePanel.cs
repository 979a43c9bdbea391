/*
 * Builds the debug panel through create, which gives it its colour and rectangle, then asks the
 * logic manager for the resource variables and gives each one a row, numbered from zero. Each row
 * has three buttons on a grid of FRAME_WIDTH by FRAME_HEIGHT cells. The first is a disabled button
 * that serves as the value label. The other two are "-" and "+" buttons whose click handlers
 * change the variable by STEP and rewrite that label's text.
 */
using EditorEvents;
using ni.game.logic;
using ni.utils.calc;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.ui.std
{
    /// <summary>
    ///     The debug panel of the level's resources: a row per resource variable with its value and
    ///     buttons taking STEP of it or giving STEP more.
    /// </summary>
    public class ResourcesBalancePanel : PanelStd
    {
        private const int FRAME_WIDTH = 20;
        private const int FRAME_HEIGHT = 20;
        private const int STEP = 10;

        public static ResourcesBalancePanel create()
        {
            ResourcesBalancePanel panel = new ResourcesBalancePanel();
            panel._init("ResourcesBalancePanel", new Color(0.2f, 0.2f, 0.2f, 1));
            panel.setRectTransform(new Vector2(300, 0), new Vector2(140, FRAME_HEIGHT));
            int y = 0;
            foreach (CalcVarBase variable in GameContext.logicManager.getVariables(SystemStrings.str_resource))
            {
                panel.createResourceControl(y++, variable);
            }
            return panel;
        }

        private void createResourceControl(int y, CalcVarBase variable)
        {
            TextStd valueText;
            // The value button is disabled so that it takes no clicks, and its text child is kept
            // in valueText so that both handlers can refresh it.
            createButton(0, y, 100, getText(variable), out valueText).enabled = false;
            TextStd text;
            // x counts cells, not pixels: column 5 is 5*20=100, so "-" starts where the 100-wide
            // value label ends, and "+" starts at column 6, which is 120.
            createButton(5, y, 20, "-", out text).onClick.AddListener(() =>
            {
                // Each closure captures this row's variable and valueText, so a row's buttons
                // change and show only their own resource.
                variable.dec(STEP);
                valueText.text = getText(variable);
            });
            createButton(6, y, 20, "+", out text).onClick.AddListener(() =>
            {
                variable.inc(STEP);
                valueText.text = getText(variable);
            });
        }

        private static string getText(CalcVarBase variable)
        {
            return variable.getName().String + "=" + variable.getValue();
        }

        private ButtonStd createButton(int x, int y, int width, string buttonText, out TextStd text)
        {
            ButtonStd button = UIHelper.createSimpleButton("button", new Color(0.5f, 0.5f, 0.5f, 1));
            button.setAlignment(AlignmentStd.TopLeft);
            // The y offset is negated because TopLeft puts the pivot at the parent's top-left and
            // canvas y grows upward, so row 2 lands at (0, -40).
            button.setRectTransform(new Vector2(FRAME_WIDTH * x, -FRAME_HEIGHT * y), new Vector2(width, FRAME_HEIGHT));
            addChild(button);

            text = UIHelper.createText("txt");
            // Stretching with a zero size delta makes the label fill its button exactly.
            text.setAlignment(AlignmentStd.StretchStretch);
            text.setRectTransform(Vector2.zero, Vector2.zero);
            text.color = Color.black;
            text.font = TextStyle.LoadFont(Str.create("Arial"));
            text.fontSize = 16;
            text.alignment = TextAnchor.MiddleCenter;
            text.text = buttonText;
            button.addChild(text);
            return button;
        }
    }
}
