/*
 * An event holding the entity to be worked on and its worker; the constructor takes the entity
 * first, unlike FinishWorkOnItemEvent.
 */
using EditorEvents;
using ni.events;

namespace ni.game.logic.workqueue
{
    public class StartWorkOnItemEvent : AbstractEvent
    {
        public readonly ForwardingEntity myEntity;
        public readonly ForwardingEntity myWorker;

        public StartWorkOnItemEvent(ForwardingEntity entity, ForwardingEntity worker)
        {
            myEntity = entity;
            myWorker = worker;
        }
    }
}
