/*
 * A named chain of steps that ChainRunner runs one at a time. The job's functor runs first, each
 * Then step then receives the previous result, and Catch steps are reached only while an error is
 * pending. Advance executes at most one step per call and reports back through callbacks that lead
 * the runner to call Advance again, so the chain moves forward through callbacks rather than
 * through a loop here.
 */
using System;
using System.Collections.Generic;
using Tweening;

namespace Audio
{
  public class ChainJob
  {
    private readonly string myName;
    private readonly List<ChainStep> mySteps;
    internal readonly Blackboard2 myBlackboard;
    internal readonly ObjectPairHandler myFunctor;
    /// <summary>
    /// Index of the next step to consider; it only increases, so each step is considered at most
    /// once per job.
    /// </summary>
    private int myCurrentStep;
    private readonly StopwatchTimer mySlowStepReporter;

    public ChainJob(ObjectPairHandler functor, string name)
    {
      this.mySlowStepReporter = new StopwatchTimer("SlowStep");
      this.myBlackboard = new Blackboard2();
      this.mySteps = new List<ChainStep>();
      this.myName = name;
      this.myFunctor = functor;
    }

    public Blackboard2 GetBlackboard() => this.myBlackboard;

    public void Advance(object result, object error, OptionalObjectHandler onRecovered, OptionalObjectHandler onFailed, OptionalObjectHandler onCompleted, OptionalObjectHandler onFinished)
    {
      if (error != null)
      {
        int count = this.mySteps.Count;
        while (this.myCurrentStep < count)
        {
          ChainStep step = this.mySteps[this.myCurrentStep];
          // A catcher recovers only when its callback returns true, and it must return a bool;
          // ChainStep turns a throw into false, so scanning moves on. If no catcher recovers, the
          // index reaches the end and onFinished runs with the error still set.
          if (step.IsCatcher() && (bool) step.Execute(error, this.myBlackboard))
          {
            ++this.myCurrentStep;
            onRecovered((object) null);
            return;
          }
          ++this.myCurrentStep;
        }
      }
      else
      {
        ChainStep step;
        object stepResult;
        int count = this.mySteps.Count;
        while (this.myCurrentStep < count)
        {
          step = this.mySteps[this.myCurrentStep];
          // Catch steps are skipped when no error is pending.
          if (!step.IsCatcher())
          {
            ++this.myCurrentStep;
            this.mySlowStepReporter.StartTimer();
            try
            {
              stepResult = step.Execute(result, this.myBlackboard);
              // onCompleted is called inside the try, so an exception thrown while the runner
              // continues from it is also passed to onFailed.
              onCompleted(stepResult);
            }
            catch (Exception ex)
            {
              onFailed((object) ex);
            }
            // A step whose timer reading exceeds 0.1 is logged under the job name.
            if ((double) this.mySlowStepReporter.StopTimer() > 0.1)
              this.mySlowStepReporter.LogElapsed(this.myName);
            return;
          }
          ++this.myCurrentStep;
        }
      }
      onFinished((object) null);
    }

    public ChainJob Catch(ObjectFunc callback)
    {
      ChainStep step = new ChainStep(callback, true);
      this.mySteps.Add(step);
      return this;
    }

    public ChainJob Then(ObjectFunc callback)
    {
      ChainStep step = new ChainStep(callback, false);
      this.mySteps.Add(step);
      return this;
    }

    public void Run(ObjectFunc doneCallback, ObjectFunc errorCallback, float timeQuote = float.PositiveInfinity) => new ChainRunner(doneCallback, errorCallback, timeQuote).Start(this);
  }
}
