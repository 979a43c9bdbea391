/*
 * Event base that carries one payload value of type T, fixed at construction.
 */
namespace ni.events
{
	public abstract class AbstractEventWithData<T> : AbstractEvent
	{
		public readonly T Data;

		protected AbstractEventWithData(T data)
		{
			Data = data;
		}
	}
}
