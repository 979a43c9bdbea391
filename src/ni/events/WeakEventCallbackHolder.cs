/*
 * Keeps only a weak reference to the delegate's target plus its MethodInfo, so the target object
 * can be garbage collected. Channels drop this holder once isAlive turns false.
 */
using System;
using System.Reflection;
using ni.utils.debug;

namespace ni.events
{
	internal class WeakEventCallbackHolder<T> : IEventCallbackHolder<T> where T : AbstractEvent
	{
		public WeakEventCallbackHolder(EventCallback<T> target, ulong id)
		{
			__id = id;
			Guard.NullLocalVariable(target.Method, "target.Method");
			// A delegate with no target object, such as one bound to a static method, is rejected
			// by the guard.
			Guard.NullLocalVariable(target.Target, "target.Target: Probably lambda is used for listening. Please, use member method");
			myMethod = target.Method;
			myReference = new WeakReference(target.Target);
		}

		public bool isAlive()
		{
			return myReference.IsAlive;
		}

		public void invoke(T evt)
		{
			EventCallback<T> callback = (EventCallback<T>) Delegate.CreateDelegate(typeof(EventCallback<T>), myReference.Target, myMethod, true);
			if (callback != null)
			{
				callback(evt);
			}
		}

		public bool equals(ulong id)
		{
			return __id == id;
		}

		private readonly WeakReference myReference;
		private readonly MethodInfo myMethod;
		private readonly ulong __id;
	}
}
