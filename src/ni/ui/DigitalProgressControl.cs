/*
 * Shows the remaining time as an integer in a child named count. setInitialValue sets the total,
 * and setValue then shows (1 - fraction) × total; for example, a total of 60 with 0.25 done shows
 * 45.
 */
using ni.utils.str;

namespace ni.ui
{
	public class DigitalProgressControl : animation.mesh.MeshAnimator
	{
		private game.based.text.TextObjectTMP myBonusProgressCount;

		private float initialTime;
		private float currentPercentage;

		protected override void onCreated()
		{
			myBonusProgressCount = getChildByName<game.based.text.TextObjectTMP>("count");
		}

		public void setValue(float currentWorkPercentage)
		{
			currentPercentage = currentWorkPercentage;
			float currentWorkTime = (1.0f - currentWorkPercentage) * initialTime;
			if (myBonusProgressCount != null)
			{
				myBonusProgressCount.setText(StringUtils.formatAsInt(currentWorkTime));
			}
		}

		public void setInitialValue(float maxTime)
		{
			initialTime = maxTime;
		}
	}
}
