/*
 * Events fired by LabelComponent after a label is added to or removed from an entity. By the time
 * each event fires, both the label registry and the entity's label list have already been updated.
 * Each event carries the entity and the label.
 */
using ni.utils.str;
using ni.events;

namespace EditorEvents
{
    public class LabelAddedEvent : AbstractEvent
    {
        public readonly ForwardingEntity myEntity;
        public readonly Str myLabel;

        public LabelAddedEvent(ForwardingEntity entity, Str label)
        {
            myEntity = entity;
            myLabel = label;
        }
    }

    public class LabelRemovedEvent : AbstractEvent
    {
        public readonly ForwardingEntity myEntity;
        public readonly Str myLabel;

        public LabelRemovedEvent(ForwardingEntity entity, Str label)
        {
            myEntity = entity;
            myLabel = label;
        }
    }
}
