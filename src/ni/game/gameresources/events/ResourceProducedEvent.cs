/*
 * Event carrying a resource name, an amount and the producing object, which is null when the
 * producer argument is omitted.
 */
using ni.events;
using ni.game.based;
using ni.utils.str;

namespace ni.game.gameresources.events
{
	public class ResourceProducedEvent : AbstractEvent
	{
		public ResourceProducedEvent(Str resourceName, float amount, BaseObject producer = null)
		{
			RESOURCE_NAME = resourceName;
			RESOURCE_PRODUCER = producer;
			AMOUNT = amount;
		}

		public Str RESOURCE_NAME;
		public BaseObject RESOURCE_PRODUCER;
		public float AMOUNT;
	}
}
