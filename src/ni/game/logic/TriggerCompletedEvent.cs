using ni.events;

namespace ni.game.logic
{
    /// <summary>A trigger's action is due: its condition came to hold, or an action of the scene fired it by name.</summary>
    public class TriggerCompletedEvent : AbstractEvent
    {
        public readonly string TRIGGER_ACTION;
        public readonly object myParameter;

        public TriggerCompletedEvent(string action, object parameter = null)
        {
            TRIGGER_ACTION = action;
            myParameter = parameter;
        }
    }
}
