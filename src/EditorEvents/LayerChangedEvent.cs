/*
 * Event that ObjectTransform.SetLayer fires when an object's layer changes, carrying the object
 * and its old and new layer numbers.
 */
using ni.events;
using ni.game.based;

namespace EditorEvents
{
	public class LayerChangedEvent : AbstractEvent
	{
		public int myOldLayer;
		public int myNewLayer;
		public BaseObject myObject;

		public LayerChangedEvent(BaseObject aObject, int aOldLayer, int aNewLayer)
		{
			myObject = aObject;
			myOldLayer = aOldLayer;
			myNewLayer = aNewLayer;
		}
	}
}
