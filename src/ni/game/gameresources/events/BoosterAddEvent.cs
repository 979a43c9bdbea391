/*
 * Event carrying a booster name and an integer group.
 */
using ni.events;
using ni.utils.str;

namespace ni.game.gameresources.events
{
	public class BoosterAddEvent : AbstractEvent
	{
		public BoosterAddEvent(Str boosterName, int group)
		{
			this.boosterName = boosterName;
			this.group = group;
		}

		public Str boosterName = Str.Empty;
		public int group;
	}
}
