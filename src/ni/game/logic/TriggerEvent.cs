using ni.events;

namespace ni.game.logic
{
    /// <summary>A variable of a trigger's condition changed: the trigger's whole condition and the part that changed.</summary>
    public class TriggerEvent : AbstractEvent
    {
        public readonly string TRIGGER_ACTION;
        public readonly TriggerCondition TRIGGER_CONDITION;
        public readonly TriggerCondition TRIGGER_SUB_CONDITION;

        public TriggerEvent(string action, TriggerCondition condition, TriggerCondition subCondition)
        {
            TRIGGER_ACTION = action;
            TRIGGER_CONDITION = condition;
            TRIGGER_SUB_CONDITION = subCondition;
        }
    }
}
