/*
 * Event with no data; listeners react to its type alone.
 */
using ni.events;

namespace ni.game.gameresources.events
{
	public class BoosterAvailableEvent : AbstractEvent
	{
		public BoosterAvailableEvent()
		{
		}
	}
}
