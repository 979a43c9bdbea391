/*
 * Event carrying a resource name and the amount given at construction.
 */
using ni.events;
using ni.utils.str;

namespace ni.game.gameresources.events
{
	public class ResourceSetEvent : AbstractEvent
	{
		public ResourceSetEvent(Str resourceName, float amount)
		{
			RESOURCE_NAME = resourceName;
			AMOUNT = amount;
		}

		public Str RESOURCE_NAME = Str.Empty;
		public float AMOUNT;
	}
}
