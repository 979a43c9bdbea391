using ni.events;

namespace Collections
{
    /// <summary>Fired when another player profile has become the current one.</summary>
    public class PlayerChangedEvent : AbstractEvent
    {
    }
}
