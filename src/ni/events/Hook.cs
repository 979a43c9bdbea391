/*
 * Keeps an ordered list of handlers that processHandlers runs together, plus an optional key map
 * for fetching and removing one handler by key. removeHandler on its own leaves any key entry in
 * the map.
 */
using System.Collections.Generic;
using Collections;
using ni.utils.str;

namespace ni.events
{
	public class Hook
	{
		public void addHandler(HookHandler destroyHandler, Str key = null)
		{
			myDestroyHandlers.Add(destroyHandler);
			if (key != null)
			{
				myDestroyHandlersMap.set(key, destroyHandler);
			}
		}

		public HookHandler getHandlerAndRemove(Str key)
		{
			HookHandler handler = myDestroyHandlersMap.get(key);
			if (handler != null)
			{
				removeHandler(handler);
				myDestroyHandlersMap.remove(key);
			}

			return handler;
		}

		public void removeHandler(HookHandler destroyHandler)
		{
			myDestroyHandlers.Remove(destroyHandler);
		}

		public void processHandlers()
		{
			// Count is read on every pass, so a handler added while processing also runs in the
			// same pass.
			for (int i = 0; i < myDestroyHandlers.Count; i++)
			{
				myDestroyHandlers[i].Invoke();
			}
		} 
		
		private List<HookHandler> myDestroyHandlers = new List<HookHandler>();
		private KeyValueMap<Str, HookHandler> myDestroyHandlersMap = new KeyValueMap<Str, HookHandler>();
	}
}
