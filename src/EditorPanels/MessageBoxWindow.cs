/*
 * A window that plays a sound when created, closes itself through its OK_btn child, and fires a
 * creation event through the event router.
 */
using ni.game.based.ui;
using ni.ui;
using ni.game.gameresources.events;
using Tweening;

namespace EditorPanels
{
	public class MessageBoxWindow : UIWindowBaseObject
	{
		protected override void onCreated()
		{
			base.onCreated();
			GameContext.audioManager.playSound("flying scrolls", false, 8, false);
			NIButton okButton = base.getChildByName<NIButton>("OK_btn");
			// If the window has no OK_btn child, no listener is added, so this code never closes
			// the window.
			if (okButton != null)
			{
				okButton.addListener(new NIButtonBase.onButtonPressed(this.onOkPressed));
			}
			GameContext.eventRouter.fireEvent<ActionEvent>(new ActionEvent("messageGodBoxCreated"));
		}
		private void onOkPressed(NIButtonBase button)
		{
			GameContext.audioManager.playSound("flying scrolls_1", false, 8, false);
			this.destroy();
		}
	}
}
