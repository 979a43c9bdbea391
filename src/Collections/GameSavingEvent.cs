using ni.events;

namespace Collections
{
    /// <summary>Fired before the player profile is written, so that listeners can put their data into it.</summary>
    public class GameSavingEvent : AbstractEvent
    {
    }
}
