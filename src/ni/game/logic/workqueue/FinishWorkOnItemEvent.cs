/*
 * An event holding a worker and the entity it worked on; the constructor takes the worker first,
 * the reverse of StartWorkOnItemEvent.
 */
using EditorEvents;
using ni.events;

namespace ni.game.logic.workqueue
{
    public class FinishWorkOnItemEvent : AbstractEvent
    {
        public readonly ForwardingEntity myWorker;
        public readonly ForwardingEntity myEntity;

        public FinishWorkOnItemEvent(ForwardingEntity worker, ForwardingEntity entity)
        {
            myWorker = worker;
            myEntity = entity;
        }
    }
}
