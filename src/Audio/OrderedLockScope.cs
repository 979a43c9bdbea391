/*
 * Takes two monitors in hash-code order, so two scopes over the same pair lock them in the same
 * order whichever way round they were passed. When the hash codes are equal, a static lock is held
 * while both are taken. Dispose releases them in reverse order.
 */
using System.Threading;

namespace Audio
{
  public class OrderedLockScope : System.IDisposable
  {
    private object _obj1;
    private object _obj2;
    private static readonly object _tieLock = new object();

    public OrderedLockScope(object obj1, object obj2)
    {
      if (obj1.GetHashCode() < obj2.GetHashCode())
      {
        this._obj1 = obj1;
        this._obj2 = obj2;
      }
      else
      {
        this._obj2 = obj1;
        this._obj1 = obj2;
      }
      bool tie = obj1.GetHashCode() == obj2.GetHashCode();
      if (tie)
        Monitor.Enter(OrderedLockScope._tieLock);
      Monitor.Enter(this._obj1);
      Monitor.Enter(this._obj2);
      if (tie)
        Monitor.Exit(OrderedLockScope._tieLock);
    }

    public void Dispose()
    {
      Monitor.Exit(this._obj2);
      Monitor.Exit(this._obj1);
    }
  }
}
