/*
 * Shows the hue changes of a selected object's renderer as a vertical stack of editable rows and
 * writes edits back to that renderer. ShowForObject reads the renderer's list and converts each
 * entry from shader form (hue bounds as 0–1 fractions, multiplicative factors) into editor form
 * (degrees, signed percentages). It then builds one HueColoringComponent per entry. Every edit,
 * add or removal converts the whole editor list back to shader form through updateShader, so an
 * object must be shown first.
 */
using System.Collections.Generic;
using ni.game.based.ui;
using ni.utils.str;
using Editor;
using ni.animation;
using ni.game.based;
using EditorPanels;
using UnityEngine;
using Tweening;
using App;

namespace CameraEffects
{
	public class ColoringEditorPanel : FoldableComponent
	{
		/// <summary>
		/// Row height. Adding and relayout step currentOffset down by the same 2.1 literal.
		/// </summary>
		private const float componentHeight = 2.1f;

		private const float initialOffset = -1.05f;

		private static readonly Str strEditorColoringPanelPath = Str.create("Data/Windows/EditorColoringPanel");

		/// <summary>
		/// Y position for the next row to be added, kept one row height below the last row.
		/// </summary>
		private float currentOffset = -1.05f;

		private readonly List<HueColoringComponent> myColoringComponents = new List<HueColoringComponent>();

		private NIButtonMesh myAddColoringButton;

		private DisplayObject myColoringContainer;

		private BaseObject myCurrentMeshAnimator;

		/// <summary>
		/// Editor-form entries, index-aligned with myColoringComponents; a row's index selects its
		/// entry here.
		/// </summary>
		private List<HueChange> myHueChangesForUI;

		protected override void onCreated()
		{
			myComponentPanelName = "ColoringPanel";
			myPanel = GameContext.windowManager.createAsControl<ni.ui.UIWindowBaseObject>(myComponentPanelName);
			myPanel.loadFromFile(strEditorColoringPanelPath);
			addChild(myPanel, default(Vector3), false);
			base.onCreated();
			myAddColoringButton = getChildByName<NIButtonMesh>("AddColoringButton");
			myColoringContainer = getChildByName<DisplayObject>("ColoringContainer");
			myAddColoringButton.addListener(OnAddColoringPressed);
		}

		public override void reset()
		{
			base.reset();
			currentOffset = -1.05f;
			myCurrentMeshAnimator = null;
			// Rows are destroyed and both lists emptied, so a new target starts with no stale
			// rows.
			for (int g = 0; g < myColoringComponents.Count; g++)
			{
				myColoringComponents[g].destroy();
			}
			myColoringComponents.Clear();
			if (myHueChangesForUI != null)
			{
				myHueChangesForUI.Clear();
			}
		}

		public bool ApplyFromEntity(Entity g)
		{
			reset();
			ObjectTransform h = g.GetComponent<ObjectTransform>(ObjectTransform.index);
			return h != null && ShowForObject(h.GetBaseObject());
		}

		public bool ShowForObject(BaseObject g)
		{
			reset();
			myCurrentMeshAnimator = g;
			// When this returns true no rows are built, yet the target is kept and success is
			// reported.
			if (ApplyFoldState())
			{
				return true;
			}
			// Without a renderer holder there is nothing to edit, so false is returned.
			if (myCurrentMeshAnimator != null && myCurrentMeshAnimator.rendererHolder != null)
			{
				myHueChangesForUI = ToEditorHueChanges(myCurrentMeshAnimator.rendererHolder.getHueChangeList());
				if (myHueChangesForUI != null)
				{
					for (int h = 0; h < myHueChangesForUI.Count; h++)
					{
						HueColoringComponent k = HueColoringComponent.Create(myHueChangesForUI[h], h, this);
						myColoringComponents.Add(k);
						myColoringContainer.addChild(k, new Vector3(0f, currentOffset, 0f), false);
						currentOffset -= 2.1f;
					}
				}
				return true;
			}
			return false;
		}

		private List<HueChange> ToEditorHueChanges(List<HueChange> g)
		{
			if (g == null)
			{
				return null;
			}
			List<HueChange> h = new List<HueChange>();
			for (int k = 0; k < g.Count; k++)
			{
				h.Add(new HueChange(ToEditorHueRange(g[k].myHueRange), ToEditorHueColors(g[k].myHueRange, g[k].myHueRangeColors), g[k].myIsActive));
			}
			return h;
		}

		private static List<HueChange> ToShaderHueChanges(List<HueChange> g)
		{
			if (g == null)
			{
				return null;
			}
			List<HueChange> h = new List<HueChange>();
			for (int k = 0; k < g.Count; k++)
			{
				// Center degrees go back to a fraction, and s is y plus z, undoing
				// ToEditorHueRange. Example: center 0, y 28.8, z 7.2 gives s 0.1, a lower bound of
				// −0.1 wrapped to 0.9, and an upper bound of 0.1.
				float ac = g[k].myHueRange.x / 360f;
				float s = (g[k].myHueRange.y + g[k].myHueRange.z) / 360f;
				float t = g[k].myHueRangeColors.x - g[k].myHueRange.x;
				float x = ToShaderFactor(g[k].myHueRangeColors.y);
				float y = ToShaderFactor(g[k].myHueRangeColors.z);
				float z = g[k].myHueRangeColors.w / 100f;
				// Target hue is stored as an offset from the center, moved into (−180, 180]; for
				// example, 300 − 0 becomes −60.
				if (t > 180f)
				{
					t -= 360f;
				}
				float aa = ac - s;
				float ab = ac + s;
				if (aa < 0f)
				{
					aa += 1f;
				}
				if (ab > 1f)
				{
					ab -= 1f;
				}
				h.Add(new HueChange(new Vector4(aa, ab, g[k].myHueRange.z / 360f), new Vector4(t, x, y, z), g[k].myIsActive));
			}
			return h;
		}

		/// <summary>
		/// Editor percent to factor: −100..0 maps to 0..1, while positive values are scaled four
		/// times, so 100 gives 5. ToEditorFactor inverts both branches; for example, 3 gives back
		/// 50.
		/// </summary>
		private static float ToShaderFactor(float g)
		{
			if (g < 0f)
			{
				return 1f + g / 100f;
			}
			return 1f + g / 100f * 4f;
		}

		private static float ToEditorFactor(float g)
		{
			if (g < 1f)
			{
				return (g - 1f) * 100f;
			}
			return (g - 1f) / 4f * 100f;
		}

		private static Vector4 ToEditorHueRange(Vector4 g)
		{
			float h = g.x;
			float k = g.y;
			// A lower bound above the upper one means the range wraps past 0. For example, 0.9 and
			// 0.1 become 0.9 and 1.1, the center 1.0·360 wraps to 0, and y becomes (0.1 − z)·360.
			if (k < h)
			{
				k += 1f;
			}
			float s = (h + k) / 2f * 360f;
			float t = ((k - h) / 2f - g.z) * 360f;
			if (s >= 360f)
			{
				s -= 360f;
			}
			return new Vector4(s, t, g.z * 360f);
		}

		private static Vector4 ToEditorHueColors(Vector4 g, Vector4 h)
		{
			float k = g.x;
			float s = g.y;
			if (s < k)
			{
				s += 1f;
			}
			// Absolute target hue is the range center plus the stored offset, wrapped into [0,
			// 360).
			float t = (k + s) / 2f * 360f + h.x;
			if (t < 0f)
			{
				t += 360f;
			}
			else if (t >= 360f)
			{
				t -= 360f;
			}
			float x = ToEditorFactor(h.y);
			float y = ToEditorFactor(h.z);
			float z = h.w * 100f;
			return new Vector4(t, x, y, z);
		}

		public void updateHueChange(HueChange hueChange, int index)
		{
			myHueChangesForUI[index] = hueChange;
			updateShader();
		}

		public void updateShader()
		{
			myCurrentMeshAnimator.rendererHolder.setHueChangeList(ToShaderHueChanges(myHueChangesForUI));
			myCurrentMeshAnimator.rendererHolder.updateShader();
		}

		public void RemoveHueChange(int g)
		{
			// Data and row are removed at the same index so both lists stay aligned. Relayout then
			// closes the gap and renumbers rows before the shader is refreshed.
			myHueChangesForUI.RemoveAt(g);
			myColoringComponents[g].destroy();
			myColoringComponents.RemoveAt(g);
			RelayoutComponents();
			updateShader();
		}

		private void RelayoutComponents()
		{
			currentOffset = -1.05f;
			for (int g = 0; g < myColoringComponents.Count; g++)
			{
				myColoringComponents[g].transform.localPosition = new Vector3(0f, currentOffset, 0f);
				myColoringComponents[g].SetIndex(g);
				currentOffset -= 2.1f;
			}
		}

		private void OnAddColoringPressed(NIButtonBaseMesh g)
		{
			// New entry in editor form: center 0, y 10, z 5, hue 300, neutral factors, w 100. In
			// shader form the bounds become about 0.958 and 0.042, and the hue offset becomes −60.
			HueChange h = new HueChange(new Vector4(0f, 10f, 5f, 0f), new Vector4(300f, 0f, 0f, 100f), true);
			if (myHueChangesForUI == null)
			{
				myHueChangesForUI = new List<HueChange>();
			}
			myHueChangesForUI.Add(h);
			HueColoringComponent k = HueColoringComponent.Create(h, myHueChangesForUI.Count - 1, this);
			myColoringComponents.Add(k);
			myColoringContainer.addChild(k, new Vector3(0f, currentOffset, 0f), false);
			currentOffset -= 2.1f;
			updateShader();
		}
	}
}
