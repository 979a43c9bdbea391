/*
 * Base for windows read from serialized data, with two related events. showNow activates the
 * window and puts it on the window manager's layer for its type. hideNow runs the before-hide
 * delegates, deactivates the window, takes it off every layer and then runs onHide, which calls
 * the on-hide delegates. show and hide only schedule those two through the job processor. Reading
 * rebuilds the children and gives a window with a nonzero size a hover box collider.
 */
using Audio;
using EditorEvents2;
using ni.camera;
using ni.events;
using ni.game.based;
using ni.serialization;
using ni.utils.math;
using ni.utils.str;
using Tweening;
using UnityEngine;
using System.Collections.Generic;

namespace ni.ui
{
	public class PauseWindowEvent : AbstractEvent
	{
		public bool isOpen;
		
		public PauseWindowEvent(bool isOpen)
		{
			this.isOpen = isOpen;
		}
	}

	public class UIWindowLoadedEvent : AbstractEvent
	{
		public readonly Str windowPath;
		public readonly UIWindowBaseObject windowObject;

		public UIWindowLoadedEvent(Str windowPath, UIWindowBaseObject windowObject)
		{
			this.windowPath = windowPath;
			this.windowObject = windowObject;
		}
	}

	public class UIWindowBaseObject : SceneBaseObject
	{
		private static readonly Str str_window_size_x = Str.create("window.size.x");
		private static readonly Str str_window_size_y = Str.create("window.size.y");

		private ActionCallback myOnHideDelegate;
		private ActionCallback myOnBeforeHideDelegate;
		private BoxCollider myBoxCollider;
		private Vector2 myWindowSize = Vector2.zero;
		/// <summary>
		/// Chooses the layer that showNow puts the window on; Popup unless set.
		/// </summary>
		private WindowType myWindowType = WindowType.Popup;

		public void setWindowType(WindowType windowType = WindowType.Popup)
		{
			myWindowType = windowType;
		}

		public WindowType getWindowType()
		{
			return myWindowType;
		}

		protected virtual void onShow()
		{
		}

		public override Str getWindowName()
		{
			return myName;
		}

		protected virtual void onHide()
		{
			if (myOnHideDelegate != null)
			{
				myOnHideDelegate();
			}
		}

		public void addOnBeforeHideDelegate(ActionCallback onBeforeHideDelegate)
		{
			myOnBeforeHideDelegate += onBeforeHideDelegate;
		}

		public void addOnHideDelegate(ActionCallback onHideDelegate)
		{
			myOnHideDelegate += onHideDelegate;
		}

		public void removeOnHideDelegate(ActionCallback onHideDelegate)
		{
			myOnHideDelegate -= onHideDelegate;
		}

		public virtual void show()
		{
			GameContext.jobProcessor.Schedule(0, () => {
				showNow();
			}, "show window", false, 0);
		}

		public virtual void showNow()
		{
			setActive(true);
			// The layer records itself on the window and restacks z, then the manager fires
			// WindowAddedEvent.
			GameContext.windowManager.addWindow(this, myWindowType);
			onShow();
		}

		public virtual void hideNow()
		{
			// Before-hide delegates run while the window is still active and on its layer; fog
			// screens tied to the window by WindowManager are destroyed here.
			if (myOnBeforeHideDelegate != null)
			{
				myOnBeforeHideDelegate();
			}
			setActive(false);
			GameContext.windowManager.removeWindow(this);
			onHide();
		}

		public virtual void hide()
		{
			GameContext.jobProcessor.Schedule(0, () => {
				hideNow();
			}, "hide window", false, 0);
		}

		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			// Children are destroyed at once, last first, so reading starts with none of the old
			// children left.
			for (int i = transform.childCount - 1; i >= 0; i--)
			{
				UnityEngine.Object.DestroyImmediate(transform.GetChild(i).gameObject);
			}
			prepareStructure();
			base._unSerializeImpl(serializer, false);
			GridgroundLayer.transform.localPosition = new Vector3(0f, 0f, -0.2f);

			float sizeX = 0f;
			// A missing property leaves that axis at 0; with both at 0, setWindowSize adds no
			// collider.
			if (getPropertyValue(str_window_size_x) != null)
			{
				NIMathUtils.TryParse(getPropertyValue(str_window_size_x).ToString(), out sizeX);
			}
			float sizeY = 0f;
			if (getPropertyValue(str_window_size_y) != null)
			{
				NIMathUtils.TryParse(getPropertyValue(str_window_size_y).ToString(), out sizeY);
			}
			setWindowSize(new Vector2(sizeX, sizeY));

			if (callOnCreate)
			{
				onCreated();
			}
		}

		public void setWindowSize(Vector2 size)
		{
			myWindowSize = size;
			// A zero size adds no collider; otherwise the box collider gets the size with zero
			// depth and becomes the hover collider, e.g. (800, 600) gives an 800 x 600 x 0 box.
			if (myWindowSize != Vector2.zero)
			{
				myBoxCollider = ComponentUtils.getOrCreateComponent<BoxCollider>(this);
				myBoxCollider.size = new Vector3(getWindowSize().x, getWindowSize().y, 0f);
				registerHoverCollider(myBoxCollider, null);
			}
		}

		protected override void onChangeScreenSize(GameEventOne evt)
		{
			base.onChangeScreenSize(evt);
			BaseObject blurScreen = getChildByName("createBlurScreen");
			if (blurScreen != null)
			{
				// Vertex 2 of the blur mesh is read as its right corner; if the camera's maxX goes
				// past it, x is stretched by maxX / corner.x, e.g. maxX 12 and corner.x 10 give
				// 1.2, else the scale stays 1.
				Vector3 corner = blurScreen.GetComponent<MeshFilter>().mesh.vertices[2];
				float maxX = CameraUtils.getMaxX();
				float scaleX = maxX > corner.x ? maxX / corner.x : 1f;
				blurScreen.transform.localScale = new Vector3(scaleX, 1f, 1f);
				blurScreen.TransformDataComponent.SetScaleX(scaleX);
			}
		}

		private void prepareStructure()
		{
			GridgroundLayer = BaseObject.createObject<DisplayObject>(null, true);
			GridgroundLayer.name = "gridground";
			addChild(GridgroundLayer, default(Vector3), false);
			GridgroundLayer.transform.localPosition = new Vector3(0f, 0f, -10f);
		}

		public override void prepareForEditor(int xSize, int ySize)
		{
			prepareStructure();
		}

		public Vector2 getWindowSize()
		{
			return myWindowSize;
		}

		private readonly List<BaseObject> myDispatcherPump = new List<BaseObject>();

		/// <summary>Called when the windows above this one have gone and it is on top of the screen again.</summary>
		public virtual void onWindowOnTopEvent()
		{
		}

		/// <summary>Lets the object (and its children) take the events this window would keep from it.</summary>
		public void addToDispatcherPump(BaseObject obj)
		{
			myDispatcherPump.Add(obj);
		}

		public void removeFromDispatcherPump(BaseObject obj)
		{
			myDispatcherPump.Remove(obj);
		}

		public bool isInDispatcherPump(BaseObject obj)
		{
			// Walks from the object up through its parents, so pumping a container also pumps
			// everything inside it.
			for (BaseObject current = obj; current != null; current = current.Parent)
			{
				if (myDispatcherPump.Contains(current))
				{
					return true;
				}
			}
			return false;
		}

		protected override void onDestroyEvent()
		{
			base.onDestroyEvent();
			// A destroyed window also leaves its layer; if it was on none, no layer changes and no
			// close is fired.
			GameContext.windowManager.removeWindow(this);
		}
	}
}
