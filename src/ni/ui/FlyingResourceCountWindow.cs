/*
 * Builds a small floating label made of a resource icon and a count. onCreated adds a left-aligned
 * text child, and setResourceIcon swaps in a scaled icon mesh placed to its left. setResourceCount
 * picks one of two font styles depending on whether the text starts with a minus sign. Each new
 * instance takes the next value of a shared counter as its zIndex.
 */
using System;
using ni.game.based;
using ni.game.based.text;
using ni.utils.str;
using Tweening;

namespace ni.ui
{
	public class FlyingResourceCountWindow : BaseObject
	{
		private Str myResourceIconName = Str.Empty;
		private Str myResourceName = Str.Empty;
		private static int z_index = 0;
		public float zIndex = 0;

		private MeshAnimatorObject myResourceIcon = null;
		private TextObjectTMP myResourceCount = null;

		protected override void onCreated()
		{
			// The counter runs 1, 2, …, 50 and then wraps to 0, so the 51st window gets 0 and the
			// 52nd gets 1.
			z_index++;
			if (z_index > 50) 
			{
				z_index = 0;
			}
			zIndex = z_index;

			myResourceCount = createObject<TextObjectTMP>();
			addChild(myResourceCount);
			myResourceCount.name = "ResourceCount";
			ComponentUtils.setScale(myResourceCount.getRectTransform(), 1f);
			myResourceCount.getRectTransform().pivot = new UnityEngine.Vector2(0, 0.5f);
			myResourceCount.setAlignment("Left");
		}

		public void setResourceIcon(Str resName)
		{
			// The icon is rebuilt only for a new name, and the previous icon is destroyed first.
			if (!myResourceIconName.Equals(resName))
			{
				if (myResourceIcon != null)
				{
					myResourceIcon.destroy();
				}
				myResourceIconName = resName;
				myResourceIcon = createObject<MeshAnimatorObject>(null, false);
				myResourceIcon.name = "ResourceIcon";
				myResourceIcon.setMesh(resName);
				myResourceIcon.setSequence(myResourceIcon.myMeshAnimator.getDefaultSequence());
				addChild(myResourceIcon);

				UnityEngine.Bounds bounds = myResourceIcon.myMeshAnimator.calculateFrameAABB();
				UnityEngine.Vector3 aabbSize = myResourceIcon.getBoundsSize();
				float iconSizeX = aabbSize.x;
				float iconSizeY = aabbSize.y;
				// A zero extent is treated as 1 so the divisions below stay finite.
				if (iconSizeX == 0)
				{
					iconSizeX = 1;
				}
				if (iconSizeY == 0)
				{
					iconSizeY = 1;
				}
				const float maxSize = 0.45f;
				// Fits the larger side into 0.45. For example, bounds of 0.9 × 0.3 give min(0.5,
				// 1.5) = 0.5, so the icon shows at 0.45 × 0.15.
				float scale = Math.Min(maxSize / iconSizeX, maxSize / iconSizeY);

				myResourceIcon.transform.localScale = new UnityEngine.Vector3(scale, scale, 1);
				myResourceIcon.TransformDataComponent.SetScale(scale, scale);
				// Moves the scaled frame centre to x = -0.15, y = 0, to the left of the count
				// text, which starts at +0.15. The transform and TransformDataComponent get the
				// same values.
				UnityEngine.Vector3 p = new UnityEngine.Vector3(-0.15f - bounds.center.x * scale,
					-bounds.center.y * scale, 0);
				myResourceIcon.transform.localPosition = p;
				myResourceIcon.TransformDataComponent.SetPosition(p);
			}
		}
		private static readonly Str str_FlyingResourceCountWindowFontStyle_Positive = Str.create("BipsNormalLightBlue26_OutlineBlue");
		private static readonly Str str_FlyingResourceCountWindowFontStyle_Negative = Str.create("BipsNormalRed26_UnderlayDarkRed");
		public void setResourceCount(string resourceCountText)
		{
			if (resourceCountText.StartsWith("-"))
			{
				myResourceCount.setFontStyle(str_FlyingResourceCountWindowFontStyle_Negative);
			}
			else
			{
				myResourceCount.setFontStyle(str_FlyingResourceCountWindowFontStyle_Positive);
			}

			myResourceCount.transform.localPosition = new UnityEngine.Vector3(0.15f, 0, 0);
			myResourceCount.setTextAsIs(resourceCountText);
		}

		/// <summary>
		/// Expects setResourceIcon to have run first, since myResourceIcon starts out null.
		/// </summary>
		public override void setAlpha(float value)
		{
			myResourceIcon.myMeshAnimator.setAlpha(value);
			myResourceCount.setAlpha(value);
		}

		public void setResourceName(Str resourceName)
		{
			myResourceName = resourceName;
		}

		public Str getResourceName()
		{
			return myResourceName;
		}
	}
}
