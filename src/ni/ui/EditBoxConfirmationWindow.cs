/*
 * Adds an optional TextField child to a confirmation window. getTextFieldValue returns its value,
 * or an empty string when the field is missing.
 */
using ni.game.based.ui;

namespace ni.ui
{
	public class EditBoxConfirmationWindow : ConfirmationWindowMesh
	{
		protected NIEditBox myTextField;

		protected override void onCreated()
		{
			base.onCreated();
			myTextField = getChildByName<NIEditBox>("TextField");
			if (myTextField != null)
			{
				myTextField.getValue();
			}
		}
		public System.String getTextFieldValue()
		{
			if (myTextField != null)
			{
				return myTextField.getValue();
				
			}
			return System.String.Empty;
		}
	}
}
