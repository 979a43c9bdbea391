using ni.events;

namespace ni.ui
{
    /// <summary>Fired when a window leaves its layer.</summary>
    public class UIWindowClosedEvent : AbstractEvent
    {
    }
}
