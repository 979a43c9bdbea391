/*
 * Runs timed jobs and per-frame listeners on the thread that calls Update, without locking.
 * Schedule, Cancel and Resume only append operation nodes. Update applies those nodes, runs due
 * jobs within a small time budget, applies queued listener changes, and then calls each listener
 * with the elapsed milliseconds. Time comes from GameTime in milliseconds, and in gameplay mode
 * nothing happens while gameplay is paused. A cancelled job keeps its remaining time, so Resume
 * continues its countdown rather than restarting it.
 */
using System;
using System.Collections.Generic;
using App;
using ni.utils.math;
using ni.utils.str;
using Tweening;

namespace Audio
{
  public class FrameJobProcessor
  {
    /// <summary>
    /// Static, so the run budget in Update is measured with one watcher shared by every instance.
    /// </summary>
    private static readonly StopwatchTimer myWatcher = new StopwatchTimer("JobProcessorWatcher");
    private readonly Stack<QueueNode<ScheduledJob>> myOperationsCache = new Stack<QueueNode<ScheduledJob>>(100);
    private readonly List<FloatCallback> myFrameListeners = new List<FloatCallback>();
    private readonly List<FrameListenerOperation> myFrameListenersOperations = new List<FrameListenerOperation>();
    private readonly PriorityWorkQueue myJobsQueue = new PriorityWorkQueue();
    private readonly HashSet<int> myDeletedJobs = new HashSet<int>();
    private readonly float FLOAT_MAX_VALUE = float.PositiveInfinity;
    /// <summary>
    /// Due time of the earliest queued job, or infinity when none is queued; Update walks the queue
    /// only once this falls behind now.
    /// </summary>
    private float myAwaitingTime;
    private QueueNode<ScheduledJob> myQueueOperations;
    private QueueNode<ScheduledJob> myQueueOperationsTail;
    /// <summary>
    /// Timestamp of the previous Update in ms, used to compute the listeners' delta.
    /// </summary>
    private float myLastTimeStamp;
    private bool myIsGameplayTime;
    private ExceptionHandler myExceptionHandler;

    public FrameJobProcessor(bool isGameplayTime = false, ExceptionHandler exHandler = null)
    {
      this.myIsGameplayTime = isGameplayTime;
      this.myLastTimeStamp = GameTime.GetRealtimeSinceStartup(this.myIsGameplayTime) * 1000f;
      this.myAwaitingTime = this.FLOAT_MAX_VALUE;
      GameContext.getLogger(LogLevel.core)?.log("blue", "JobProcessor is up");
      if (exHandler == null)
        return;
      this.myExceptionHandler = exHandler;
    }

    public ScheduledJob Schedule(int delay, VoidAction action, string jobName, bool repeat = false, int repeatCount = 0)
    {
      if (string.IsNullOrEmpty(jobName))
        throw new ArgumentNullException(nameof (jobName), "Please, specify job name");
      // A repeating job with a 0 delay is rejected; for any other delay, repeat makes the delay
      // the repeat interval as well.
      if (repeat && delay == 0)
        throw new ParseException("repeatable job cannot exectute each 0 milliseconds");
      ScheduledJob job = new ScheduledJob(action, jobName, repeat ? (long) delay : 0L, repeatCount);
      return this.Enqueue((long) delay, job);
    }

    public ScheduledJob ScheduleRandom(int minDelay, int maxDelay, VoidAction action, string jobName) => this.Schedule(NIMathUtils.randomNormal(minDelay, maxDelay), action, jobName);

    public void Cancel(ScheduledJob job)
    {
      if (job == null)
        return;
      this.AddOperation(job, true);
    }

    public void SetExceptionHandler(ExceptionHandler exHandler)
    {
      if (exHandler == null)
        return;
      this.myExceptionHandler = exHandler;
    }

    public void Clear()
    {
      // Drops pending operations and queued jobs without returning their nodes to the cache; frame
      // listeners are kept.
      this.myQueueOperations = (QueueNode<ScheduledJob>) null;
      this.myQueueOperationsTail = (QueueNode<ScheduledJob>) null;
      this.myJobsQueue.clear();
      this.myAwaitingTime = this.FLOAT_MAX_VALUE;
    }

    public void Resume(ScheduledJob job)
    {
      if (job == null)
        return;
      job.myCancelled = false;
      // When a cancel has suspended the job, Update applies this node using the job's saved
      // remaining time.
      this.AddOperation(job, false);
    }

    public int GetCount() => this.myJobsQueue.count();

    public void AddFrameListener(FloatCallback listener)
    {
      // Duplicates are rejected against both the active list and queued additions, even when a
      // removal of the same listener is also queued.
      if (this.myFrameListeners.Contains(listener))
        throw new ParseException("Such listener already registered");
      for (int index = 0; index < this.myFrameListenersOperations.Count; ++index)
      {
        FrameListenerOperation frameListenersOperation = this.myFrameListenersOperations[index];
        if (frameListenersOperation.myIsAdded && frameListenersOperation.myFrameListener == listener)
          throw new ParseException("Such listener already queued to add");
      }
      this.myFrameListenersOperations.Add(new FrameListenerOperation(true, listener));
    }

    /// <summary>
    /// Removal is also deferred to Update; removing a listener that is not registered has no effect
    /// there.
    /// </summary>
    public void RemoveFrameListener(FloatCallback listener) => this.myFrameListenersOperations.Add(new FrameListenerOperation(false, listener));

    public int GetFrameListenerCount() => this.myFrameListeners.Count;

    /// <summary>
    /// Lists queued jobs in queue order; jobs whose operations Update has not yet applied are not
    /// included.
    /// </summary>
    public List<ScheduledJob> GetPendingJobs()
    {
      List<ScheduledJob> jobs = new List<ScheduledJob>();
      QueueHandle fromItem = this.myJobsQueue.iterator();
      while (fromItem != null)
      {
        jobs.Add((ScheduledJob) fromItem.current());
        fromItem = this.myJobsQueue.next(fromItem);
      }
      return jobs;
    }

    private ScheduledJob Enqueue(long delay, ScheduledJob job)
    {
      ++job.myGeneration;
      job.myInTime = delay;
      this.AddOperation(job, false);
      return job;
    }

    private QueueNode<ScheduledJob> CreateOperation(ScheduledJob job, bool isCancel, QueueNode<ScheduledJob> next)
    {
      if (this.myOperationsCache.Count == 0)
        return new QueueNode<ScheduledJob>(job, isCancel, next);
      QueueNode<ScheduledJob> operation = this.myOperationsCache.Pop();
      operation.myJob = job;
      operation.myIsCancel = isCancel;
      operation.myNext = next;
      return operation;
    }

    private void ReleaseOperation(QueueNode<ScheduledJob> operation) => this.myOperationsCache.Push(operation);

    private void AddOperation(ScheduledJob job, bool isCancel)
    {
      QueueNode<ScheduledJob> operation = this.CreateOperation(job, isCancel, (QueueNode<ScheduledJob>) null);
      if (this.myQueueOperations == null)
        this.myQueueOperations = operation;
      else
        this.myQueueOperationsTail.myNext = operation;
      this.myQueueOperationsTail = operation;
      job.myQueueOP = this.myQueueOperationsTail;
      // myCancelled is set at once, so a job cancelled by another job during Update's run loop is
      // skipped when reached instead of being run.
      if (!isCancel)
        return;
      job.myCancelled = true;
    }

    public void Update()
    {
      // In gameplay mode a pause skips the entire update, including the frame listeners and the
      // timestamp refresh.
      if (this.myIsGameplayTime && GameTime.IsGameplayPaused())
        return;
      long now = (long) ((double) GameTime.GetRealtimeSinceStartup(this.myIsGameplayTime) * 1000.0);
      bool flag = false;
      PriorityWorkQueue jobsQueue = this.myJobsQueue;
      if (this.myQueueOperations != null)
      {
        this.myDeletedJobs.Clear();
        for (QueueNode<ScheduledJob> operation = this.myQueueOperations; operation != null; operation = operation.myNext)
        {
          ScheduledJob myJob = operation.myJob;
          // Only a job's newest operation is applied; older nodes for the same job, whether cancel
          // or schedule, are just recycled.
          if (object.ReferenceEquals((object) operation, (object) myJob.myQueueOP))
          {
            if (operation.myIsCancel)
            {
              jobsQueue.remove((IComparable) myJob);
              this.myDeletedJobs.Add(myJob._id);
              // Suspending keeps the time left: a job due at 5,000 and cancelled at 3,000 keeps
              // 2,000, so a Resume applied at 10,000 makes it due at 12,000.
              myJob.myRemainingTime = myJob.myExecutionTime - now;
              myJob.mySuspended = true;
              myJob.myCancelled = true;
            }
            else if (!this.myDeletedJobs.Contains(myJob._id))
            {
              if (myJob.mySuspended)
              {
                myJob.myExecutionTime = now + myJob.myRemainingTime;
                myJob.mySuspended = false;
              }
              else
              {
                // A fresh schedule starts its countdown from this frame's now, so the delay counts
                // from the first Update after scheduling.
                myJob.myStartTime = now;
                myJob.myExecutionTime = now + myJob.myInTime;
              }
              jobsQueue.add((object) myJob);
            }
          }
          this.ReleaseOperation(operation);
        }
        this.myQueueOperations = (QueueNode<ScheduledJob>) null;
        flag = true;
      }
      // The cached wake-up time is refreshed here only when operations were applied; the run loop
      // below updates it itself.
      if (flag)
      {
        if (jobsQueue.count() == 0)
        {
          this.myAwaitingTime = this.FLOAT_MAX_VALUE;
        }
        else
        {
          QueueHandle fromItem = jobsQueue.iterator();
          this.myAwaitingTime = ((ScheduledJob) fromItem.current()).myExecutionTime;
        }
      }
      if ((double) this.myAwaitingTime < (double) now)
      {
        this.myAwaitingTime = this.FLOAT_MAX_VALUE;
        QueueHandle fromItem = jobsQueue.iterator();
        FrameJobProcessor.myWatcher.StartTimer();
        // Re-reading the head works because each run job is removed first. The loop stops at the
        // first job not yet due, or once the shared watcher reads 0.01 or more; it then leaves
        // myAwaitingTime at that job's due time, so the next Update continues with it.
        for (; fromItem != null; fromItem = jobsQueue.iterator())
        {
          ScheduledJob myJob = (ScheduledJob) fromItem.current();
          if (myJob.myExecutionTime <= now && FrameJobProcessor.myWatcher.StopTimer() < 0.01f)
          {
            // If a job pauses gameplay, the remaining due jobs wait for a later update.
            if (!this.myIsGameplayTime || !GameTime.IsGameplayPaused())
            {
              jobsQueue.remove(fromItem);
              // Jobs cancelled during this loop are dropped here without running or repeating.
              if (myJob.myCancelled)
                continue;
              // A repeat count of 0 repeats forever, and N gives N runs in total. The re-enqueue
              // is a pending node applied in the next Update, so the interval counts from that
              // frame.
              if (myJob.myRepeatIn != 0L)
              {
                if (myJob.myRepeatCount == 0)
                {
                  this.Enqueue(myJob.myRepeatIn, myJob);
                }
                else
                {
                  --myJob.myRepeatCount;
                  if (myJob.myRepeatCount > 0)
                    this.Enqueue(myJob.myRepeatIn, myJob);
                }
              }
              try
              {
                myJob.Run();
              }
              catch (JobExecutionException ex)
              {
                GameContext.getLogger(null)?.log(ex.Message);
                this.myExceptionHandler(ex.InnerException);
                GameContext.errorManager.registerException(ex.InnerException);
              }
              catch (Exception ex)
              {
                this.myExceptionHandler(ex);
              }
              continue;
            }
          }
          this.myAwaitingTime = myJob.myExecutionTime;
          break;
        }
      }
      // Delta in ms since the previous Update; for example, 1,016 after 1,000 gives 16.
      float deltaTime = (float) now - this.myLastTimeStamp;
      // Listener changes are applied in call order before the callbacks run, so listeners added or
      // removed during a callback take effect in the next Update.
      for (int index = 0; index < this.myFrameListenersOperations.Count; ++index)
      {
        FrameListenerOperation frameListenersOperation = this.myFrameListenersOperations[index];
        if (frameListenersOperation.myIsAdded)
          this.myFrameListeners.Add(frameListenersOperation.myFrameListener);
        else
          this.myFrameListeners.Remove(frameListenersOperation.myFrameListener);
      }
      this.myFrameListenersOperations.Clear();
      for (int index = 0; index < this.myFrameListeners.Count; ++index)
        this.myFrameListeners[index](deltaTime);
      this.myLastTimeStamp = (float) now;
    }

    /// <summary>
    /// Converts to whole ms: 1,234.5678 becomes 1,234,568 after rounding and then 1,234 after
    /// integer division.
    /// </summary>
    public long GetTimeStamp() => Convert.ToInt64(this.myLastTimeStamp * 1000f) / 1000L;

    private class FrameListenerOperation
    {
      public bool myIsAdded;
      public FloatCallback myFrameListener;

      public FrameListenerOperation(bool isAdded, FloatCallback frameListener)
      {
        this.myIsAdded = isAdded;
        this.myFrameListener = frameListener;
      }
    }
  }
}
