/*
 * Event carrying the ForwardingEntity given at construction in myBuilding.
 */
using EditorEvents;
using ni.events;

namespace ni.game.gameresources.events
{
	public class ProducedItemRemovedEvent : AbstractEvent
	{
		public ProducedItemRemovedEvent(ForwardingEntity building)
		{
			myBuilding = building;
		}

		public ForwardingEntity myBuilding;
	}
}
