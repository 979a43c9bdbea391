/*
 * Routes events to per-type EventChannel instances, keyed by Type and created on first
 * registration. fireEvent picks the channel by the event's runtime type, so an event of a derived
 * type reaches only listeners registered for exactly that type. Firing a type that nobody
 * registered for does nothing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ni.events
{
	public class EventRouter
	{
		public EventRouter()
		{
			myChannels = new Dictionary<Type, object>();
		}

		public IListenerHolder registerListener<T>(EventCallback<T> value) where T : AbstractEvent
		{
			Type type = typeof (T);
			if (!myChannels.ContainsKey(type))
			{
				myChannels.Add(type, new EventChannel<T>());
			}

			return ((EventChannel<T>) myChannels[type]).registerListener(value);
		}

		public void unregisterListener<T>(ulong id) where T : AbstractEvent
		{
			Type type = typeof (T);
			if (myChannels.ContainsKey(type))
			{
				((EventChannel<T>) myChannels[type]).unregisterListener(id);
			}
		}

		public void fireEvent<T>(T anEvent) where T : AbstractEvent
		{
			Type type = anEvent.GetType();
			if (myChannels.ContainsKey(type))
			{
				object channel = myChannels[type];
				// Reflection is needed because channels are stored as object and the runtime type
				// can differ from T.
				channel.GetType().GetMethod("fireEvent", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { type }, null).Invoke(channel, new object[] { anEvent });
			}
		}

		internal class EventListener<TL> : IListenerHolder where TL : AbstractEvent
		{
			public EventListener(ulong id, object callbackHolder, EventChannel<TL> channel)
			{
				__id = id;
				myCallbackHolder = callbackHolder;
				myChannel = channel;
			}

			public void unlisten()
			{
				myChannel.unregisterListener(__id);
			}

			public void listen()
			{
				myChannel.registerListener(myCallbackHolder);
			}

			private readonly ulong __id;

			private readonly object myCallbackHolder;

			private readonly EventChannel<TL> myChannel;
		}

		private readonly Dictionary<Type, object> myChannels;
	}
}
