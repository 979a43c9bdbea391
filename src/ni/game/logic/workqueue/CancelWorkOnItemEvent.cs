/*
 * An event holding an entity and its work request, an AddEntityToQueueEvent; both fields are
 * readonly and set only by the constructor.
 */
using EditorEvents;
using ni.events;

namespace ni.game.logic.workqueue
{
    public class CancelWorkOnItemEvent : AbstractEvent
    {
        public readonly ForwardingEntity myEntity;
        public readonly AddEntityToQueueEvent myWorkRequest;

        public CancelWorkOnItemEvent(ForwardingEntity entity, AddEntityToQueueEvent workRequest)
        {
            myEntity = entity;
            myWorkRequest = workRequest;
        }
    }
}
