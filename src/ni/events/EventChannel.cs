/*
 * Holds the listeners for one event type and dispatches events to them. fireEvent prunes dead
 * holders while copying the live ones into a pooled list, then invokes that copy, so listeners
 * added or removed during dispatch do not disturb the loop. An exception from one listener is
 * reported to the error manager, and the remaining listeners still run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ni.algo.cache;
using Tweening;

namespace ni.events
{
	internal class EventChannel<T> where T : AbstractEvent
	{
		public IListenerHolder registerListener(EventCallback<T> value)
		{
			// The counter is static per closed generic type, so ids are unique within one event
			// type and start at 1.
			__id++;
			object holder = new StrongEventCallbackHolder<T>(value, __id);
			myListeners.Add(holder);

			return new EventRouter.EventListener<T>(__id, holder, this);
		}

		/// <summary>
		/// Re-adds an existing holder under its old id; EventListener.listen uses this after
		/// unlisten.
		/// </summary>
		public void registerListener(object callbackHolder)
		{
			myListeners.Add(callbackHolder);
		}

		public void unregisterListener(ulong id)
		{
			// Walks backwards so that RemoveAt never skips an entry. It stops at the matching id
			// and drops dead holders it passes on the way.
			for (int i = myListeners.Count - 1; i >= 0; i--)
			{
				IEventCallbackHolder<T> callbackHolder = (IEventCallbackHolder<T>) myListeners[i];

				if (callbackHolder.equals(id))
				{
					myListeners.RemoveAt(i);
					break;
				}

				if (!callbackHolder.isAlive())
				{
					myListeners.RemoveAt(i);
				}
			}
		}

		public void fireEvent(T anEvent)
		{
			List<IEventCallbackHolder<T>> garbage = (List<IEventCallbackHolder<T>>)myListPool.allocPooledObject();
			
			// Listeners are copied in reverse order, so the most recently registered one is
			// invoked first.
			for (var i = myListeners.Count - 1; i >= 0; i--)
			{
				IEventCallbackHolder<T> callbackHolder = (IEventCallbackHolder<T>) myListeners[i];

				if (!callbackHolder.isAlive())
				{
					myListeners.RemoveAt(i);
				}
				else
				{
					garbage.Add(callbackHolder);
				}
			}

			for (int i = 0; i < garbage.Count; i++)
			{
				var callbackHolder = garbage[i];

				try
				{
					callbackHolder.invoke(anEvent);
				}
				catch (Exception e)
				{
					GameContext.errorManager.registerException(e, "");
				}
			}

			myListPool.dispose(garbage);
		}

		private readonly ArrayList myListeners = new ArrayList();
		
		class ListPoolManager : ICreator, IDisposer
		{
			public object create(string allocator)
			{
				return new List<IEventCallbackHolder<T>>();
			}

			public object create()
			{
				return new List<IEventCallbackHolder<T>>();
			}

			public string getAllocatorName()
			{
				return string.Empty; 
			}

			public void dispose(object obj)
			{
				((List<IEventCallbackHolder<T>>) obj).Clear();
			}
		}

		private static readonly ListPoolManager manager = new ListPoolManager();
		/// <summary>
		/// Static, so every channel for the same T shares one pool of reusable snapshot lists.
		/// </summary>
		private static readonly ObjectsPool myListPool = new ObjectsPool(4, manager,null, manager);

		private static ulong __id = 0;
	}
}
