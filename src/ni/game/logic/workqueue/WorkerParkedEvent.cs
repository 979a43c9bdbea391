using ni.events;
using ni.utils.str;

namespace ni.game.logic.workqueue
{
    /// <summary>A worker of the role is back at its base, free for work.</summary>
    public class WorkerParkedEvent : AbstractEvent
    {
        public readonly Str myWorkerRole;

        public WorkerParkedEvent(Str workerRole)
        {
            myWorkerRole = workerRole;
        }
    }
}
