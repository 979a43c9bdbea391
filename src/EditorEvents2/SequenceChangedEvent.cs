/*
 * Event with no data of its own; MeshAnimatorComponentPanel fires it after switching sequence.
 */
namespace EditorEvents2
{
    public class SequenceChangedEvent : ni.events.AbstractEvent
    {
    }
}
