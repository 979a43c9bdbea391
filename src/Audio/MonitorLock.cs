/*
 * Static helpers that forward Enter and Exit to Monitor for any object.
 */
using System.Threading;

namespace Audio
{
  public static class MonitorLock
  {
    public static void Enter(object o) => Monitor.Enter(o);

    public static void Exit(object o) => Monitor.Exit(o);
  }
}
