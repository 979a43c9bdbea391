/*
 * Wraps a Hook with a one-shot destroy step: the first destroy() marks the hook dead, runs the
 * inherited handlers, then the optional destroy callback, and later calls do nothing.
 */
using ni.events;

namespace Hooks
{
    public class DestroyableHook : Hook, Audio.IDestroyable
    {
        public DestroyableHook(HookHandler destroyHandler = null)
        {
            myDestroyHandler = destroyHandler;
        }

        public bool isAlive()
        {
            return myIsAlive;
        }

        public void destroy()
        {
            if (myIsAlive)
            {
                // The flag is cleared before any handler runs, so a handler that calls destroy()
                // again returns at once.
                myIsAlive = false;

                processHandlers();

                if (myDestroyHandler != null)
                {
                    myDestroyHandler();
                }
            }
        }

        private HookHandler myDestroyHandler;
        private bool myIsAlive = true;
    }
}
