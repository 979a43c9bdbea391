/*
 * Confirms deleting one player. With an index of zero or more, confirming deletes that player and
 * switches to player 0 once the window closes; a negative index only closes the window.
 */
#define ENABLE_LOGS

using ni.core;
using Tweening;

namespace ni.ui
{
	public class DeletePlayerWindow : ConfirmationWindowMesh
	{
		private int myPlayerIndex = -1;

		protected override void onCreated()
		{
			base.onCreated();

			setFirstText("%DELETE_PLAYER?%");
			setActionButtonText("%DELETE_BTN%");
			setActionDelegate(delegate
			{
				if (myPlayerIndex >= 0)
				{
					GameContext.userProfile.deletePlayer(myPlayerIndex);
					setClosedDelegate(delegate
					{
						BaseBootManager.tryToChangePlayer(0, null);
					});
				}
				closeWindow();
			});
		}
		public void setPlayerIndex(int index)
		{
			myPlayerIndex = index;
			if (index >= 0)
			{
				setSecondText(GameContext.userProfile.getPlayerName(index));
			}
		}
	}
}
