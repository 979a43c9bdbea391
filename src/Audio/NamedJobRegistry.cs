/*
 * Keeps at most one job per name on either the gameplay processor or the general frame processor,
 * because Start cancels any job already registered under the name before scheduling the new one.
 * Entries leave the map only through Cancel, so Contains stays true after a one-shot job has run.
 */
using System.Collections.Generic;
using Tweening;

namespace Audio
{
  public class NamedJobRegistry
  {
    private Dictionary<string, ScheduledJob> myJobs = new Dictionary<string, ScheduledJob>();
    private FrameJobProcessor myJobProcessor;

    public NamedJobRegistry(bool isGameplayProcessor)
    {
      if (isGameplayProcessor)
        this.myJobProcessor = GameContext.gameplayProcessor;
      else
        this.myJobProcessor = GameContext.jobProcessor;
    }

    public ScheduledJob Start(int delay, VoidAction action, string jobName, bool repeat = false, int repeatCount = 0)
    {
      this.Cancel(jobName);
      ScheduledJob job = this.myJobProcessor.Schedule(delay, action, jobName, repeat, repeatCount);
      this.myJobs[jobName] = job;
      return job;
    }

    public bool Contains(string jobName) => this.myJobs.ContainsKey(jobName);

    public void Cancel(string jobName)
    {
      ScheduledJob job;
      this.myJobs.TryGetValue(jobName, out job);
      if (job == null)
        return;
      this.myJobs.Remove(jobName);
      this.myJobProcessor.Cancel(job);
    }

    public void CancelAll()
    {
      // Keys are copied first because Cancel removes entries from the dictionary that would
      // otherwise be enumerated.
      List<string> stringList = new List<string>((IEnumerable<string>) this.myJobs.Keys);
      for (int index = 0; index < stringList.Count; ++index)
        this.Cancel(stringList[index]);
    }
  }
}
