/*
 * Event carrying the identifying string of a worker.
 */
using ni.events;
using ni.utils.str;

namespace EditorEvents
{
	public class WorkerEvent : AbstractEvent
	{
		public Str worker;

		public WorkerEvent(Str aWorker) : base()
		{
			worker = aWorker;
		}
	}
}
