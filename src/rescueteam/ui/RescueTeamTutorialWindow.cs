/*
 * Resizes the tutorial popup to fit its text and lays out its parts. It measures the tutorial text
 * and the optional footer widgets to get a content width, and stretches part 2 of the window mesh
 * to match. It then centres the text and places the hide-tutorials checkbox and the mouse icon on
 * one row below it, mirrored about the window's centre.
 */
using UnityEngine;

namespace rescueteam.ui
{
	public class RescueTeamTutorialWindow : ni.game.tutorial.BaseTutorialWindow
	{
		private const float LineSpace = 0.2f;
		protected override void resizeBox()
		{
			if (myTooltipMainWindowAsMeshAnimator != null && myTutorialText != null)
			{
				float textData = 0.0f;
				if (myClickToContinueText != null)
				{
					// Content width is the wider of the tutorial text and the footer row, where
					// the footer row is the hide label plus the click-to-continue label plus 0.4
					// of padding. For example, text 6 and labels 3 and 2 give max(6, 5.4) = 6.
					textData = Mathf.Max(myTutorialText.getTextWidth(), myHideTutorialsText.getTextWidth() + myClickToContinueText.getTextWidth() + 0.4f);
				}
				else
				{
					textData = Mathf.Max(myTutorialText.getTextWidth(), myHideTutorialsText.getTextWidth() + 0.4f);
				}
				if (myHideTutorialsCheckbox != null)
				{
					textData += myHideTutorialsCheckbox.myMeshAnimator.calculateMaxAABB().size.x;
				}
				if (myMouseIcon != null)
				{
					textData += myMouseIcon.myMeshAnimator.calculateMaxAABB().size.x;
				}
				// Part 2 takes the width that part 1 does not already cover. Its height is the
				// text height beyond 0.9, floored at zero.
				myTooltipMainWindowAsMeshAnimator.setPartWidth(2, textData - myTooltipMainWindowAsMeshAnimator.getPartWidth(1));
				myTooltipMainWindowAsMeshAnimator.setPartHeight(2, Mathf.Max(myTutorialText.getTextHeight() - 0.9f, 0.0f));
				// applyModifications must run before getWindowSize, so that the size read next is
				// the resized one.
				myTooltipMainWindowAsMeshAnimator.applyModifications();
				Vector2 windowSize = getWindowSize();
				myTutorialText.transform.localPosition = new Vector3(windowSize.x / 2f, -windowSize.y / 2f + LineSpace, myOriginalTutorialTextPosition.z);
				if (myHideTutorialsCheckbox != null)
				{
					// The checkbox sits left of the content row, centred on its left edge, 0.4
					// below the text's bottom edge.
					myHideTutorialsCheckbox.transform.localPosition = new Vector3((windowSize.x - textData) / 2.0f - myHideTutorialsCheckbox.myMeshAnimator.calculateMaxAABB().size.x / 2.0f, myTutorialText.transform.localPosition.y - myTutorialText.getTextHeight() / 2.0f - 0.4f, myHideTutorialsCheckbox.transform.localPosition.z);
				}
				if (myMouseIcon != null)
				{
					float mirroredX = myHideTutorialsCheckbox != null ? myHideTutorialsCheckbox.transform.localPosition.x : (windowSize.x - textData) / 2.0f;
					float rowY = myHideTutorialsCheckbox != null ? myHideTutorialsCheckbox.transform.localPosition.y : myTutorialText.transform.localPosition.y - myTutorialText.getTextHeight() / 2.0f - 0.4f;
					// The icon takes the checkbox's x mirrored across the window: window width 10
					// and checkbox at 2 put the icon at 8. Without a checkbox, it uses the x and y
					// the checkbox would have had.
					myMouseIcon.transform.localPosition = new Vector3(windowSize.x - mirroredX, rowY, myMouseIcon.transform.localPosition.z);
				}
			}
		}
	}
}
