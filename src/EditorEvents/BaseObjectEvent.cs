/*
 * Event carrying one BaseObject in meshAnimator; PropertiesButtonPanel refreshes its selection on
 * each one.
 */
using ni.events;
using BaseObject = ni.game.based.BaseObject;
namespace EditorEvents
{
public class BaseObjectEvent : AbstractEvent
{
    public BaseObject meshAnimator;
    public BaseObjectEvent(BaseObject target) {
        meshAnimator = target;
    }
}
}
