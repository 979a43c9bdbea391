/*
 * Runs timed jobs on a dedicated background thread. Callers on any thread schedule or cancel jobs
 * by appending operation nodes to a pending list under one lock and then pulsing the jobs-queue
 * lock. The worker's ProcessDueJobs runs every due job from the priority queue, applies the
 * pending operations in order, and then sleeps on the jobs-queue lock. It wakes when the earliest
 * job is due or when a new operation arrives. Times are milliseconds derived from DateTime.Now
 * ticks, and a job's due time is fixed when its operation is applied, not when it is scheduled.
 * Nothing runs until Start is called, and Stop only sets a flag that the loop checks between
 * passes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ni.utils.str;
using Tweening;

namespace Audio
{
  public class AsyncJobProcessor
  {
    /// <summary>
    /// Jobs whose due time has been set, ordered by ScheduledJob.CompareTo; it is changed only
    /// while myJobsQueueLock is held, and that lock is also the monitor the worker waits on.
    /// </summary>
    private readonly PriorityWorkQueue myJobsQueue = new PriorityWorkQueue();
    private readonly LockHandle myJobsQueueLock = new LockHandle();
    /// <summary>
    /// Recycled operation nodes, popped by CreateOperation and pushed back by ProcessDueJobs, both
    /// while myQueueOperationsLock is held.
    /// </summary>
    private readonly Stack<QueueNode<ScheduledJob>> myOperationsCache = new Stack<QueueNode<ScheduledJob>>(100);
    private readonly LockHandle myQueueOperationsLock = new LockHandle();
    /// <summary>
    /// Ids cancelled within the batch being applied, so a later schedule node for the same job in
    /// that batch is dropped.
    /// </summary>
    private HashSet<int> myDeletedJobs = new HashSet<int>();
    private readonly Thread myProcessorThread;
    /// <summary>
    /// Head and tail of the pending operation list; AddOperation appends to it and ProcessDueJobs
    /// drains it, both under myQueueOperationsLock.
    /// </summary>
    private QueueNode<ScheduledJob> myQueueOperations;
    private QueueNode<ScheduledJob> myQueueOperationsTail;
    private ExceptionHandler myExceptionHandler;
    private volatile bool myIsStopped;

    public AsyncJobProcessor(ExceptionHandler exHandler = null)
    {
      // The thread is a background thread, so it does not keep the process alive, and it does not
      // run until Start.
      this.myProcessorThread = new Thread(new ThreadStart(this.ProcessLoop));
      this.myProcessorThread.IsBackground = true;
      GameContext.getLogger(LogLevel.core)?.log("blue", "AsyncProcessor is up");
      if (exHandler == null)
        return;
      this.myExceptionHandler = exHandler;
    }

    public void Start() => this.myProcessorThread.Start();

    public void Stop() => this.myIsStopped = true;

    public ScheduledJob ScheduleJob(long initialMS, VoidAction job, string jobName, bool repeat = false, int repeatCount = 0)
    {
      if (string.IsNullOrEmpty(jobName))
        throw new ArgumentNullException(nameof (jobName), "Please, specify job name");
      // repeatIn equals initialMS only when repeat is set, so a repeating job fires every
      // initialMS ms; with initialMS 0 the repeat flag has no effect, because a zero repeat
      // interval means the job runs once.
      ScheduledJob scheduledJob = new ScheduledJob(job, jobName, repeat ? initialMS : 0L, repeatCount);
      return this.Enqueue(initialMS, scheduledJob);
    }

    public void Cancel(ScheduledJob job)
    {
      if (job == null)
        return;
      this.AddOperation(job, true);
    }

    public void SetExceptionHandler(ExceptionHandler handler)
    {
      if (handler == null)
        return;
      this.myExceptionHandler = handler;
    }

    public void Clear()
    {
      try
      {
        this.myQueueOperationsLock.Enter();
        this.myQueueOperations = (QueueNode<ScheduledJob>) null;
        this.myQueueOperationsTail = (QueueNode<ScheduledJob>) null;
      }
      finally
      {
        this.myQueueOperationsLock.Exit();
      }
      try
      {
        this.myJobsQueueLock.Enter();
        this.myJobsQueue.clear();
      }
      finally
      {
        this.myJobsQueueLock.Exit();
      }
    }

    public int GetCount() => this.myJobsQueue.count();

    private ScheduledJob Enqueue(long delay, ScheduledJob job)
    {
      ++job.myGeneration;
      // myInTime is a delay, not a time; ProcessDueJobs adds it to its own now when it applies the
      // operation.
      job.myInTime = delay;
      this.AddOperation(job, false);
      return job;
    }

    private void AddOperation(ScheduledJob job, bool isCancel)
    {
      try
      {
        this.myQueueOperationsLock.Enter();
        QueueNode<ScheduledJob> operation = this.CreateOperation(job, isCancel, (QueueNode<ScheduledJob>) null);
        if (this.myQueueOperations == null)
          this.myQueueOperations = operation;
        else
          this.myQueueOperationsTail.myNext = operation;
        this.myQueueOperationsTail = operation;
        // The job remembers its newest operation, and ProcessDueJobs skips schedule nodes that are
        // not this one, so only the last reschedule in a batch takes effect.
        job.myQueueOP = this.myQueueOperationsTail;
      }
      finally
      {
        this.myQueueOperationsLock.Exit();
      }
      try
      {
        this.myJobsQueueLock.Enter();
        // Pulsing under the jobs-queue lock wakes the worker out of its Wait, so the new operation
        // is applied without waiting for the current timeout to run out.
        this.myJobsQueueLock.PulseAll();
      }
      finally
      {
        this.myJobsQueueLock.Exit();
      }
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

    private void ProcessLoop()
    {
      while (this.myProcessorThread.IsAlive && !this.myIsStopped)
        this.ProcessDueJobs();
    }

    private ScheduledJob PollDueJob(long now)
    {
      try
      {
        this.myJobsQueueLock.Enter();
        QueueHandle fromItem = this.myJobsQueue.iterator();
        if (fromItem != null)
        {
          ScheduledJob job = (ScheduledJob) fromItem.current();
          // Only the head is inspected; if the head is not due, returning null ends the caller's
          // loop, because no later job in the queue is due sooner.
          if (job.myExecutionTime <= now)
          {
            this.myJobsQueue.remove(fromItem);
            // A repeat count of 0 repeats forever; otherwise the count is the total number of
            // runs. With 3, successive polls leave 2, 1 and 0, and the job is re-enqueued after
            // the first two, giving three runs. Re-enqueueing only adds a pending node, so the
            // next due time counts from the now of the pass that applies it.
            if (job.myRepeatIn != 0L)
            {
              if (job.myRepeatCount == 0)
              {
                this.Enqueue(job.myRepeatIn, job);
              }
              else
              {
                --job.myRepeatCount;
                if (job.myRepeatCount > 0)
                  this.Enqueue(job.myRepeatIn, job);
              }
            }
            return job;
          }
        }
      }
      finally
      {
        this.myJobsQueueLock.Exit();
      }
      return (ScheduledJob) null;
    }

    protected void ProcessDueJobs()
    {
      // DateTime ticks are 100 ns, so dividing by 10,000 gives milliseconds; this one value is
      // used both for polling and for setting due times in this pass.
      long now = DateTime.Now.Ticks / 10000L;
      // Each job is polled and then run with no lock held, so a job can schedule or cancel others.
      for (ScheduledJob job = this.PollDueJob(now); job != null; job = this.PollDueJob(now))
      {
        try
        {
          job.Run();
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
      }
      try
      {
        this.myQueueOperationsLock.Enter();
        this.myJobsQueueLock.Enter();
        // Both locks are held while the batch is applied, pending list first, so no operation can
        // be appended in the middle of the walk.
        if (this.myQueueOperations != null)
        {
          this.myDeletedJobs.Clear();
          for (QueueNode<ScheduledJob> operation = this.myQueueOperations; operation != null; operation = operation.myNext)
          {
            ScheduledJob myJob = operation.myJob;
            // Cancel nodes apply even when they are not the job's newest operation, and they
            // record the id so that any later schedule node for that job in the batch is skipped.
            if (operation.myIsCancel)
            {
              this.myJobsQueue.remove((IComparable) myJob);
              this.myDeletedJobs.Add(myJob._id);
            }
            else if (object.ReferenceEquals((object) operation, (object) myJob.myQueueOP) && !this.myDeletedJobs.Contains(myJob._id))
            {
              myJob.myStartTime = now;
              // Due time is this pass's now plus myInTime; for example, now 50,000 and myInTime
              // 1,500 give 51,500.
              myJob.myExecutionTime = now + myJob.myInTime;
              this.myJobsQueue.add((object) myJob);
            }
            // Every node goes back to the cache, whether it was applied or skipped.
            this.ReleaseOperation(operation);
          }
          this.myQueueOperations = (QueueNode<ScheduledJob>) null;
        }
      }
      finally
      {
        this.myJobsQueueLock.Exit();
        this.myQueueOperationsLock.Exit();
      }
      try
      {
        this.myJobsQueueLock.Enter();
        if (this.myJobsQueue.count() == 0)
        {
          // Blocks until AddOperation pulses; the pending check avoids sleeping when operations
          // arrived after the batch was applied.
          if (this.myQueueOperations == null)
            this.myJobsQueueLock.Wait();
        }
        else
        {
          // Sleeps until the head is due: a head due at 51,500 with now at 50,000 waits up to
          // 1,500 ms, and a pulse ends the wait early. A gap of zero or less returns at once so
          // the next pass runs the job.
          int milliseconds = (int) (((ScheduledJob) this.myJobsQueue.iterator().current()).myExecutionTime - now);
          if (milliseconds <= 0)
            return;
          this.myJobsQueueLock.Wait(milliseconds);
        }
      }
      finally
      {
        this.myJobsQueueLock.Exit();
      }
    }
  }
}
