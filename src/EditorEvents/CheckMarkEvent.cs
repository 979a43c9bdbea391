using ni.events;

namespace EditorEvents
{
    /// <summary>A work checkmark was put on the entity (isAdded) or taken off it, the work cancelled or not.</summary>
    public class CheckMarkEvent : AbstractEvent
    {
        public readonly ForwardingEntity targetEntity;
        public readonly bool isAdded;
        public readonly bool isCanceled;

        public CheckMarkEvent(ForwardingEntity targetEntity, bool isAdded, bool isCanceled)
        {
            this.targetEntity = targetEntity;
            this.isAdded = isAdded;
            this.isCanceled = isCanceled;
        }
    }
}
