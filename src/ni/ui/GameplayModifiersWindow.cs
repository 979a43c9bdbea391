/*
 * Hides the window's UpdateButton child, when one exists, right after the base setup runs.
 */
using ni.game.based.ui;

namespace ni.ui
{
	public class GameplayModifiersWindow : UIWindowBase
	{
		private NIButtonMesh myUpdateButton = null;
		protected override void onCreated()
		{
			base.onCreated();
			myUpdateButton = getChildByName<NIButtonMesh>("UpdateButton");
			if (myUpdateButton != null)
			{
				myUpdateButton.setActive(false);
			}
			
		}
	}
}
