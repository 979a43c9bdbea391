using System.Collections.Generic;
using ni.game.based;
using Tweening;

namespace ni.ui
{
	/// <summary>
	///     The window's part in the WindowManager: told when it is on top again, taken out of its layer
	///     when destroyed, and passing events to the objects pumped through it while it covers them.
	/// </summary>
	public partial class UIWindowBaseObject
	{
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
			GameContext.windowManager.removeWindow(this);
		}
	}
}
