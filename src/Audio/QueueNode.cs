/*
 * A linked-list node for one schedule or cancel operation on a job, reused through the processors'
 * caches.
 */
namespace Audio
{
  internal class QueueNode<T>
  {
    public T myJob;
    public bool myIsCancel;
    public QueueNode<T> myNext;

    public QueueNode(T job, bool isCancel, QueueNode<T> next)
    {
      this.myJob = job;
      this.myIsCancel = isCancel;
      this.myNext = next;
    }
  }
}
