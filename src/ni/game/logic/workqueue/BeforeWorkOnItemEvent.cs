using EditorEvents;
using ni.events;

namespace ni.game.logic.workqueue
{
    /// <summary>All the actors of a work are at its place: the work is about to start.</summary>
    public class BeforeWorkOnItemEvent : AbstractEvent
    {
        public readonly ForwardingEntity myEntity;

        public BeforeWorkOnItemEvent(ForwardingEntity entity)
        {
            myEntity = entity;
        }
    }
}
