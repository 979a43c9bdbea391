/*
 * Holds a delegate by strong reference together with its id. It never reports itself dead, so only
 * an unregister call by id removes it from a channel.
 */
namespace ni.events
{
	internal class StrongEventCallbackHolder<T> : IEventCallbackHolder<T> where T : AbstractEvent
	{
		public StrongEventCallbackHolder(EventCallback<T> target, ulong id)
		{
			myTarget = target;
			__id = id;
		}

		public bool isAlive()
		{
			return true;
		}

		public void invoke(T evt)
		{
			myTarget(evt);
		}

		public bool equals(ulong id)
		{
			return __id == id;
		}

		private readonly EventCallback<T> myTarget;
		private readonly ulong __id;
	}
}
