/*
 * Wraps Monitor with the handle instance itself as the lock object; Wait and PulseAll require the
 * handle to be entered already.
 */
using System.Threading;

namespace Audio
{
  public class LockHandle
  {
    public void Enter() => Monitor.Enter((object) this);

    public void Exit() => Monitor.Exit((object) this);

    public void PulseAll() => Monitor.PulseAll((object) this);

    public void Wait() => Monitor.Wait((object) this);

    public void Wait(int milliseconds) => Monitor.Wait((object) this, milliseconds);
  }
}
