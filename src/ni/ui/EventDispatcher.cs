/*
 * Sends a UI event along a chain of objects in two phases, with the first object set as the
 * target. Capture runs from the last object to the first, then bubble runs from the first to the
 * last. Any handler can end both phases by setting stopPropagation. An exception from one object
 * is registered, and the walk continues with the next.
 */
using ni.game.based;
using Collections;
using Tweening;

namespace ni.ui
{
	public static class EventDispatcher
	{
		/// <summary>
		/// There is only one shared instance, so each wheelEvent call overwrites its value and
		/// returns the same object.
		/// </summary>
		private static readonly WheelEvent _wheelEvent = new WheelEvent();

		public static Event wheelEvent(float wheel)
		{
			_wheelEvent.myWheelValue = wheel;
			return _wheelEvent;
		}

		//==========================================================================================
		// public methods
		//==========================================================================================
		public static void dispatch(ActionList<BaseObject> objects, Event eventObject)
		{
			// The flag is reset so that a stop left over from an earlier dispatch of a reused
			// event does not cut this one short. A stop during capture also skips the whole bubble
			// phase.
			eventObject.stopPropagation = false;
			eventObject.setTarget(objects.get(0));

			for (int i = objects.size() - 1; i >= 0 && !eventObject.stopPropagation; i--)
			{
				try
				{
					eventObject.capture(objects.get(i));
				}
				catch (System.Exception e)
				{
					GameContext.errorManager.registerException(e);
				}
			}

			for (int i = 0; i < objects.size() && !eventObject.stopPropagation; i++)
			{
				try
				{
					eventObject.bubble(objects.get(i));
				}
				catch (System.Exception e)
				{
					GameContext.errorManager.registerException(e);
				}
			}
		}

		//==========================================================================================
		// nested classes
		//==========================================================================================

		public class Event: IEvent
		{
			public void setTarget(BaseObject target)
			{
				myTarget = target;
			}

			public virtual void capture(BaseObject baseObject)
			{}

			public virtual void bubble(BaseObject baseObject)
			{}
		}

		class WheelEvent: Event
		{
			public float myWheelValue;

			public override void capture(BaseObject baseObject)
			{
				baseObject.captureWheelEvent(myWheelValue, this);
			}

			public override void bubble(BaseObject baseObject)
			{
				baseObject.bubbleWheelEvent(myWheelValue, this);
			}
		}
	}
}
