/*
 * Holds a job's action and its timing state, ordered by due time for the processors' priority
 * queues.
 */
using System;
using Tweening;
using UnityEngine;

namespace Audio
{
  public class ScheduledJob : IComparable
  {
    private static int _lastId;
    private VoidAction myJob;
    internal string myJobName;
    internal long myRepeatIn;
    internal int myRepeatCount;
    internal int myGeneration;
    internal long myStartTime;
    internal long myInTime;
    internal long myExecutionTime;
    internal long myRemainingTime;
    internal bool mySuspended;
    internal bool myCancelled;
    internal QueueNode<ScheduledJob> myQueueOP;
    /// <summary>
    /// Assigned from a static counter at construction; it breaks ordering ties and identifies the
    /// job in the processors' cancel sets.
    /// </summary>
    public int _id = _lastId++;

    public ScheduledJob(VoidAction job, string jobName, long repeatIn = 0, int repeatCount = 0)
    {
      this.myJob = job;
      this.myJobName = jobName;
      this.myRepeatIn = repeatIn;
      this.myRepeatCount = repeatCount;
    }

    public string JobName => this.myJobName;

    public void Run()
    {
      try
      {
        // Exceptions from the action are reported to the error manager and not rethrown.
        this.myJob();
      }
      catch (Exception ex)
      {
        GameContext.errorManager.registerException(ex);
      }
    }

    public int CompareTo(object obj)
    {
      if (this == obj)
        return 0;
      ScheduledJob other = (ScheduledJob) obj;
      int num;
      // An earlier due time sorts first; equal times fall back to _id, so the job created first
      // runs first.
      if (this.myExecutionTime < other.myExecutionTime)
        num = -1;
      else if (this.myExecutionTime == other.myExecutionTime)
        num = this._id.CompareTo(other._id);
      else
        num = 1;
      return num;
    }

    /// <summary>
    /// Fraction of the wait elapsed: start 1,000, due 3,000 and time 2,000 give 0.5. Cancelled,
    /// zero-length and past-due jobs report 1.
    /// </summary>
    public float GetProgress(long time) => this.myCancelled || this.myExecutionTime <= this.myStartTime || this.myExecutionTime <= time ? 1f : Mathf.Clamp((float) (time - this.myStartTime) / (float) (this.myExecutionTime - this.myStartTime), 0.0f, 1f);
  }
}
