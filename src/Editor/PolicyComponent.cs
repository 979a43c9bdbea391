/*
 * Holds a list of entity initializers and applies each one to an entity, in the order they were
 * added. Reset empties the list but keeps the same list object.
 */
using App;
using Collections;
using EditorEvents;

namespace Editor
{
    public class PolicyComponent : ComponentKey
    {
        #region Variables

        public ActionList<EntityInitializer> myPolicies = new ActionList<EntityInitializer>(8);
        #endregion

        public virtual void apply(ForwardingEntity entity)
        {
            for (var i = 0; i < myPolicies.size(); i++)
            {
                myPolicies.get(i).apply(entity);
            }
        }

        public override void Reset()
        {
            myPolicies.clear();
        }
    }
}
