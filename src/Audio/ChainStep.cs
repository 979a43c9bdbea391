/*
 * Wraps one chain callback together with a flag saying whether it is a catcher. A catcher's
 * exceptions become false, meaning not recovered. A normal step's exceptions propagate to
 * ChainJob.Advance, which reports them as failures.
 */
using System;

namespace Audio
{
  internal class ChainStep
  {
    private readonly ObjectFunc myCallback;
    private readonly bool myIsCatcher;

    public ChainStep(ObjectFunc callback, bool isCatcher)
    {
      this.myCallback = callback;
      this.myIsCatcher = isCatcher;
    }

    public bool IsCatcher() => this.myIsCatcher;

    public object Execute(object value, Blackboard2 blackboard)
    {
      object obj;
      if (this.myIsCatcher)
      {
        try
        {
          obj = this.myCallback(value, blackboard);
        }
        catch (Exception)
        {
          obj = (object) false;
        }
      }
      else
        return this.myCallback(value, blackboard);
      return obj;
    }
  }
}
