/*
 * Manuscript command that opens the face variant of the tutorial box: it passes its own name to
 * the base command and builds a FaceTutorialBox as the window.
 */
using rescueteam.ui;
using UnityEngine;
using ni.manuscript.expressions;
using ni.manuscript.expressions.functions;
using ni.game.based;

namespace rescueteam.manuscript
{
	public class OpenFaceTutorialBox : OpenTutorialBox
	{
		/// <summary>
		/// "faceTutorialBox" is the name handed to the OpenTutorialBox constructor.
		/// </summary>
		public OpenFaceTutorialBox(): base("faceTutorialBox")
		{
		}
		//------------------------------------------------------------------------
		public override IManuscriptExpression create()
		{			
			// Returns a fresh instance each time, so no state is shared between uses.
			return new OpenFaceTutorialBox();
		}
		//------------------------------------------------------------------------
		protected override void createMessageBox()
		{
			// Replaces the base window creation so myMessageWindow holds a FaceTutorialBox.
			myMessageWindow = BaseObject.createObject<FaceTutorialBox>(null, true);
		}
	}
}
