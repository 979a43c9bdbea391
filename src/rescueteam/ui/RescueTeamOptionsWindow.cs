/*
 * Lays out the options window after base creation. The three checkbox backgrounds are widened to
 * fit the widest option text and placed with a small shift right, and the fullscreen, hints and
 * cursor checkboxes are moved to the first background's x. The back button goes to the bottom-left
 * corner.
 */
using System.Collections.Generic;
using ni.game.based.text;
using ni.ui;
using UnityEngine;

namespace rescueteam.ui
{
    public class RescueTeamOptionsWindow : OptionsWindow
    {
        protected override void onCreated()
        {
            base.onCreated();

            List<Multiline> multilineBacks = new List<Multiline>();
            float maxTextWidth = 0.0f;
            // Expects children checkboxBack0 to checkboxBack2, each holding a checkboxText, and
            // keeps the largest text width.
            for (int i = 0; i < 3; i++) {
                Multiline multilineBack = getChildByName<Multiline>("checkboxBack" + i);
                TextObjectTMP optionText = multilineBack.getChildByName<TextObjectTMP>("checkboxText");

                float optionTextWidth = optionText.getTextWidth();
                if (optionTextWidth > maxTextWidth) {
                    maxTextWidth = optionTextWidth;
                }

                multilineBacks.Add(multilineBack);
            }
            float optionXOffset = 0.08f;
            for (int i = 0; i < multilineBacks.Count; i++) {
                // Part 2 gets the widest text width minus 0.2. The x is then set to minus half the
                // resulting width, plus 0.08, so a width of 4 gives x -1.92.
                multilineBacks[i].setPartWidth(2, maxTextWidth - 0.2f);
                multilineBacks[i].applyModifications();
                 Vector3 localPos = multilineBacks[i].transform.localPosition;
                 multilineBacks[i].transform.localPosition = new Vector3((-multilineBacks[i].getWindowWidth() / 2f) + optionXOffset,
                     localPos.y, localPos.z);
            }
            float xPos = multilineBacks[0].transform.localPosition.x;

            Vector3 pos = myFullscreenCheckbox.transform.localPosition;
            myFullscreenCheckbox.transform.localPosition = new Vector3(xPos + 0.05f, pos.y, pos.z);

            pos = myHintsCheckbox.transform.localPosition;
            myHintsCheckbox.transform.localPosition = new Vector3(xPos + 0.05f, pos.y, pos.z);

            pos = myCursorCheckbox.transform.localPosition;
            myCursorCheckbox.transform.localPosition = new Vector3(xPos + 0.05f, pos.y, pos.z);
        }


        protected override void setBackButtonPosition()
        {
            RescueTeamUIHelper.setLeftBottomButtonPosition(myBackButtonMesh);
        }
    }
}
