using System.Threading;

namespace Audio
{
  public class OrderedLockScope : System.IDisposable
  {
    private object _obj1;
    private object _obj2;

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
      Monitor.Enter(this._obj1);
      Monitor.Enter(this._obj2);
    }

    public void Dispose()
    {
      Monitor.Exit(this._obj2);
      Monitor.Exit(this._obj1);
    }
  }
}
