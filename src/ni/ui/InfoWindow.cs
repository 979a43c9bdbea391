/*
 * Shows a simple message window whose head and info text are set through the base setText. Its OK
 * button calls the optional closed delegate first and then destroys the window.
 */
using ni.game.based;
using ni.game.based.ui;
using ni.utils;
using ni.utils.str;
using Audio;

namespace ni.ui
{
	public class InfoWindow : UIWindowBase
	{
		protected override void onCreated()
		{
			base.onCreated();
			NIButtonMesh okButton = getChildByName<NIButtonMesh>("OK_button");
			if (okButton != null)
			{
				okButton.addListener((NIButtonBaseMesh btn) =>
				{
					if (myClosedDelegate != null)
					{
						myClosedDelegate();
					}
					destroy();
				});
			}
		}
		public void setHeadText(string text)
		{
			setText("headText", text, string.Empty);
		}
		public void setInfoText(string text)
		{
			setText("infoText", text, string.Empty);
		}
		private ActionCallback myClosedDelegate;
		public void setClosedDelegate(ActionCallback closedDelegate)
		{
			myClosedDelegate = closedDelegate;
		}
	}

}
