/*
 * Drives a ChainJob and any jobs its steps return, keeping them on a stack and carrying one result
 * and one error between steps. Every callback from a functor or a step calls Iterate. Iterate
 * either runs the next Step directly or, when too much time or nesting has built up, hands it to
 * GameContext.jobProcessor to continue later. When the last job on the stack finishes, the error
 * callback or the done callback receives the final value along with the root job's blackboard.
 */
using System;
using System.Collections.Generic;
using Tweening;

namespace Audio
{
  internal class ChainRunner
  {
    private readonly Stack<ChainJob> myJobStack = new Stack<ChainJob>();
    private readonly ObjectFunc myDoneCallback;
    private readonly ObjectFunc myUnhandledErrorCallback;
    private readonly float myTimeQuoteInMilliseconds;
    /// <summary>
    /// True while the current job's functor has not run yet; PushJob sets it so that a nested job
    /// starts with its own body.
    /// </summary>
    private bool myRunJobBody = true;
    private readonly StopwatchTimer myWatcher;
    private object myError;
    private object myResult;
    private ChainJob myCurrentJob;
    private Blackboard2 myBlackboard;
    /// <summary>
    /// Depth of nested Iterate calls; callbacks re-enter Iterate synchronously, so the depth grows
    /// with each step that completes without deferring.
    /// </summary>
    private int myLockCounter;

    public ChainRunner(ObjectFunc doneCallback, ObjectFunc errorCallback, float timeQuote = float.PositiveInfinity)
    {
      this.myWatcher = new StopwatchTimer("JobTimeWatcher");
      this.myDoneCallback = doneCallback;
      this.myUnhandledErrorCallback = errorCallback;
      this.myTimeQuoteInMilliseconds = timeQuote;
    }

    private void SetError(object error) => this.myError = error;

    private void ClearError() => this.myError = (object) null;

    private void ResolveWith(object result)
    {
      this.myResult = result;
      this.Iterate();
    }

    private void RejectWith(object error)
    {
      this.SetError(error);
      this.Iterate();
    }

    private object OnFunctorDone(object result, Blackboard2 blackboard)
    {
      this.ResolveWith(result);
      return (object) null;
    }

    private object OnFunctorError(object error, Blackboard2 blackboard)
    {
      this.RejectWith(error);
      return (object) null;
    }

    private void RunJobBody()
    {
      try
      {
        // Cleared before the functor is called, so a done or error callback fired from inside the
        // functor advances steps instead of running the body again.
        this.myRunJobBody = false;
        this.myCurrentJob.myFunctor(new ObjectFunc(this.OnFunctorDone), new ObjectFunc(this.OnFunctorError));
      }
      catch (Exception ex)
      {
        this.RejectWith((object) ex);
      }
    }

    private void OnRecovered(object value = null)
    {
      this.ClearError();
      this.Iterate();
    }

    private void OnStepFailed(object error)
    {
      this.SetError(error);
      this.Iterate();
    }

    private void OnStepCompleted(object result)
    {
      // Only an object whose exact type is ChainJob counts as a nested job; it is pushed and its
      // body runs next, while the outer result is kept.
      if (result != null && result.GetType() == typeof (ChainJob))
        this.PushJob((ChainJob) result);
      else
        this.myResult = result;
      this.Iterate();
    }

    private void OnStepsFinished(object value)
    {
      // Finishing a nested job returns to its parent with the current result and error, so an
      // unrecovered error from the child reaches the parent's catchers.
      this.PopJob();
      if (this.myCurrentJob != null)
        this.Iterate();
      else if (this.myError != null && this.myUnhandledErrorCallback != null)
        this.myUnhandledErrorCallback(this.myError, this.myBlackboard);
      else if (this.myError == null && this.myDoneCallback != null)
        this.myDoneCallback(this.myResult, this.myBlackboard);
    }

    private void AdvanceCurrentJob() => this.myCurrentJob.Advance(this.myResult, this.myError, new OptionalObjectHandler(this.OnRecovered), new OptionalObjectHandler(this.OnStepFailed), new OptionalObjectHandler(this.OnStepCompleted), new OptionalObjectHandler(this.OnStepsFinished));

    private void PushJob(ChainJob job)
    {
      // A nested job's blackboard gets the enclosing job's blackboard as its parent.
      if (this.myCurrentJob == null)
        job.GetBlackboard().SetParent(this.myBlackboard);
      else
        job.GetBlackboard().SetParent(this.myCurrentJob.GetBlackboard());
      this.myJobStack.Push(job);
      this.myCurrentJob = job;
      this.myRunJobBody = true;
    }

    private void PopJob()
    {
      if (this.myJobStack.Count > 0)
        this.myJobStack.Pop();
      if (this.myJobStack.Count > 0)
        this.myCurrentJob = this.myJobStack.Peek();
      else
        this.myCurrentJob = (ChainJob) null;
    }

    private void Step()
    {
      if (this.myRunJobBody)
      {
        this.RunJobBody();
      }
      else
      {
        this.AdvanceCurrentJob();
      }
    }

    private void Iterate()
    {
      if (this.myLockCounter == 0)
        this.myWatcher.StartTimer();
      ++this.myLockCounter;
      // With the default infinite quote only the depth limit applies: the 101st nested call defers
      // Step with a 0 delay so the stack unwinds. The timer starts only at the outermost call.
      if ((double) this.myWatcher.StopTimer() > (double) this.myTimeQuoteInMilliseconds || this.myLockCounter > 100)
        GameContext.jobProcessor.Schedule(0, new VoidAction(this.Step), "JobChainIteration");
      else
        this.Step();
      --this.myLockCounter;
    }

    public void Start(ChainJob job)
    {
      this.myBlackboard = job.myBlackboard;
      this.PushJob(job);
      this.Iterate();
    }
  }
}
