/*
 * Provides a timed info popup. initialize creates the PopupTiming helper and then builds a
 * stretchable background, indent spacers, a content holder with a fixed-size box, and a title. The
 * background source and the indents must be set before initialize, because createControls reads
 * them only once. showPopup and hidePopup only queue work on PopupTiming. The queued show lays out
 * the popup, clamps it to the given range and the camera, and activates it; hiding goes through
 * hideNow, so subclasses override showNow and hideNow to change how the popup appears.
 */
using UnityEngine;
using ni.game.based;
using ni.ui.alignment;
using ni.utils.math;
using ni.camera;
using ni.game.logic;
using ni.utils.str;
using ni.events;

namespace ni.ui
{
	public class InfoPopupBase : NIContainer
	{
		static readonly Str str_TitleTextStyle = Str.create("BrushtypeSemiboldBoldYellow31_OutlineDarkRed");

		/// <summary>
		/// When this is false, showPopup returns without queueing anything, and a popup that is
		/// already shown stays as it is.
		/// </summary>
		protected bool myIsShowEnabled = true;
		/// <summary>
		/// These are the widths and heights of the topLeft and rightBottom spacers. They are read
		/// only in createControls.
		/// </summary>
		protected float myHorizontalIndent = 0.32f;
		protected float myVerticalIndent = 0.28f;
		private Str myBackTexture;
		private Str myBackResName;
		private Str myBackResSequence;
		private int myBackResFrameIndex;

		protected Multiline myMultilineBack;
		private PopupTiming myPopupTiming;
		protected NIContainer myContent;
		protected NITextContainer myTitleHolder;
		protected NIContainer myContentHolder;
		protected NIContainer topLeft;
		protected NIContainer contentMinSize;
		protected NIContainer rightBottom;

		//==========================================================================================
		// public methods
		//==========================================================================================

		private void updatePopupInfo()
		{
			// Runs before every show, so title text set since the last show is aligned before the
			// layouts run.
			myTitleHolder.applyAlignment();
			layout();
		}

		protected virtual void createControls()
		{

			drawGizmos(Color.magenta);

			myMultilineBack = createObject<Multiline>();
			myMultilineBack.name = "myMultilineBack";
			myMultilineBack.size_x = 3;
			myMultilineBack.size_y = 3;
			myMultilineBack.myWidths = new[]
			{ 0f, 1.04f, 0f, 1.04f };
			myMultilineBack.myHeights = new[]
			{ 0f, 0.6f, 0f, 0.6f };

			float[] uvX = new float[] { 0f, 0.5f, 0.5f, 1f };
			float[] uvY = new float[] { 0f, (1 - 0.5714286f), 0.5714286f, 1f };
			// A texture set by initBackInfo takes precedence over a frame set by setBackResource.
			// The texture path fills myUVX and myUVY, while the frame path fills the Original
			// arrays. With neither set, the mesh is built without any texture call.
			if (!Str.isNullOrEmpty(myBackTexture))
			{
				myMultilineBack.myUVX = uvX;
				myMultilineBack.myUVY = uvY;
				myMultilineBack.setTexture(myBackTexture);
			}
			else if (!Str.isNullOrEmpty(myBackResName))
			{
				myMultilineBack.myUVXOriginal = uvX;
				myMultilineBack.myUVYOriginal = uvY;
				myMultilineBack.setTextureFromFrame(myBackResName, myBackResSequence, myBackResFrameIndex);
			}
			myMultilineBack.buildMesh();
			myMultilineBack.applyModifications();

			addChild(myMultilineBack, Vector3.zero, true);

			// topLeft and rightBottom are empty spacers sized by the indents. myContentHolder sits
			// between them, moved forward by -0.01 on z.
			topLeft = createObject<NIContainer>();
			topLeft.name = "topLeft";
			topLeft.setWindowWidth(myHorizontalIndent);
			topLeft.setWindowHeight(myVerticalIndent);
			topLeft.drawGizmos(Color.black);
			addChild(topLeft);

			myContentHolder = createObject<NIContainer>();
			myContentHolder.name = "myContentHolder";
			myContentHolder.drawGizmos(Color.black);
			addChild(myContentHolder, new Vector3(0, 0, -0.01f));

			rightBottom = createObject<NIContainer>();
			rightBottom.name = "rightBottom";
			rightBottom.setWindowWidth(myHorizontalIndent);
			rightBottom.setWindowHeight(myVerticalIndent);
			rightBottom.drawGizmos(Color.black);
			addChild(rightBottom);

			// A fixed 1.44 × 0.72 box that shares myContentHolder with myContent.
			contentMinSize = createObject<NIContainer>();
			contentMinSize.name = "contentMinSize";
			contentMinSize.setWindowWidth(1.44f);
			contentMinSize.setWindowHeight(0.72f);
			contentMinSize.drawGizmos(Color.cyan);
			myContentHolder.addChild(contentMinSize);

			myContent = createObject<NIContainer>();
			myContent.name = "myContent";
			myContent.drawGizmos(Color.yellow);
			myContentHolder.addChild(myContent);

			myTitleHolder = createObject<NITextContainer>();
			myTitleHolder.name = "myTitleHolder";
			myTitleHolder.HeightStep = 0.36f;
			myTitleHolder.drawGizmos(Color.magenta);
			var title = myTitleHolder.Text;
			title.setFontStyle(str_TitleTextStyle);
			title.setTextAsIs(string.Empty);
			title.drawGizmos(Color.red);
			myTitleHolder.initSize();
			myContent.addChild(myTitleHolder);

			// Layouts link the holder to its content and the title to the content. The three
			// blocks are linked to this container in the order topLeft, myContentHolder,
			// rightBottom. The background's size rule is added separately with addTailLayout.
			myContentHolder.addLayout(new CC(myContent, myContentHolder));

			myContent.addLayout(new CT(myTitleHolder, myContent));

			addLayout(new LT(topLeft, this));
			addLayout(new RB(myContentHolder, topLeft));
			addLayout(new RB(rightBottom, myContentHolder));
			addTailLayout(new SameSizeAs(myMultilineBack, this));
		}

		public virtual void initialize(int showTimeout, int hideTimeout, float showTweenDuration)
		{
			// PopupTiming must exist before any show or hide call, and createControls reads the
			// back info and indents that were set earlier.
			myPopupTiming = new PopupTiming(this, showTimeout, hideTimeout, showTweenDuration);
			setCalcVars(null);
			createControls();
		}
		public void initBackInfo(Str strTexture)
		{
			myBackTexture = strTexture;
		}
		public void setBackResource(Str resName, Str sequence = null, int frameIndex = 0)
		{
			myBackResName = resName;
			// A null sequence falls back to SystemStrings.str_idle0.
			myBackResSequence = sequence == null ? SystemStrings.str_idle0 : sequence;
			myBackResFrameIndex = frameIndex;

		}
		public void setHorizontalIndent(float indent)
		{
			myHorizontalIndent = indent;
		}
		public void setVerticalIndent(float indent)
		{
			myVerticalIndent = indent;
		}

		protected void cleanUp()
		{
			myPopupTiming.destroy();
			hidePopup(true);
		}

		public virtual void showNow()
		{
			setActive(true);
		}

		public virtual void hideNow()
		{
			setActive(false);
		}
		public void enablePopup(bool isEnabled)
		{
			myIsShowEnabled = isEnabled;
		}

		private void _hidePopup()
		{
			hideNow();
		}
		public void hidePopup(bool forcedHide = false, int hideTimeOut = -1)
		{
			myPopupTiming.queueHidePopup(forcedHide, _hidePopup, hideTimeOut);
		}

		/// <summary>
		/// Clamps using the background's size, then offsets by half of it. For example, with width
		/// 2, height 1, position (3, 0) and clamps that return their input, x = 3 and y = 0.5, so
		/// the popup is placed at (2, 1). The result is written as world coordinates to both the
		/// transform and TransformDataComponent.
		/// </summary>
		public virtual void setPosition(Vector3 position, float minX, float maxX)
		{
			float x = CameraUtils.getClampedX(position.x, myMultilineBack.getWindowWidth(), minX, maxX);

			float y = CameraUtils.getClampedY(position.y + myMultilineBack.getWindowHeight() / 2, myMultilineBack.getWindowHeight());

			Vector3 newPosition = new Vector3(x - myMultilineBack.getWindowWidth() / 2, y + myMultilineBack.getWindowHeight() / 2, position.z);
			transform.position = newPosition;

			TransformDataComponent.LocalPosition = false;
			TransformDataComponent.SetPosition(newPosition.x, newPosition.y, newPosition.z);
		}
		public void showPopup(Vector3 position, float minX, float maxX, int showTimeOut = -1)
		{
			if (!myIsShowEnabled)
			{
				return;
			}

			// The position and range are captured now but applied only when the timing helper runs
			// the action, so layout uses the content as it is at that moment.
			myPopupTiming.queueShowPopup(() =>
				{
					updatePopupInfo();
					setPosition(position, minX, maxX);
					showNow();
				}, _hidePopup, showTimeOut);
		}

		public void showPopup(Vector3 position = default(Vector3), int showTimeOut = -1)
		{
			if (!myIsShowEnabled)
			{
				return;
			}
			// Uses the camera's horizontal extent as the clamping range.
			showPopup(position, CameraUtils.getMinX(), CameraUtils.getMaxX(), showTimeOut);
		}
	}
}
