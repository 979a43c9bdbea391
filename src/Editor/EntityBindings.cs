/*
 * Records, per feature, the callbacks that undo that feature's earlier bindings, so an entity's
 * bindings can be released one feature at a time or all together. AddUnbind collects the
 * callbacks, UnbindFeature runs one feature's list, and UnbindAll runs every list before emptying
 * the map. Reset calls UnbindAll and then drops the descriptor and the bind handler, leaving the
 * component empty for reuse.
 */
using System.Collections.Generic;
using App;
using Audio;
using EditorEvents;
using ni.game.logic;
using ni.game.logic.features;

namespace Editor
{
    public class EntityBindings : ComponentKey
    {
        #region Variables

        /// <summary>
        /// Feature to its undo callbacks, kept in the order they were added; a feature appears only
        /// after its first AddUnbind.
        /// </summary>
        private readonly Dictionary<FeatureBase, List<ActionCallback>> myUnbindMap =
            new Dictionary<FeatureBase, List<ActionCallback>>();

        public GameObjectDescriptor myGameObjectDescriptor;
        #endregion

        public void UnbindAll()
        {
            // The keys are copied first, so callbacks that add entries to the map while they run
            // do not break the loop over it.
            var buffer = new List<FeatureBase>(myUnbindMap.Keys);
            foreach (FeatureBase obj in buffer)
            {
                UnbindFeature(obj);
            }

            myUnbindMap.Clear();
        }

        public void UnbindFeature(FeatureBase feature)
        {
            myUnbindMap.TryGetValue(feature, out var list);
            if (list != null)
            {
                // Count is read on every pass, so a callback added to this same list while the
                // loop runs is also run.
                for (var i = 0; i < list.Count; i++)
                {
                    list[i]();
                }

                // The key stays in the map with an empty list, so a second call for this feature
                // runs nothing.
                myUnbindMap[feature].Clear();
            }
        }

        public void AddUnbind(FeatureBase feature, ActionCallback eventHandler)
        {
            myUnbindMap.TryGetValue(feature, out var list);
            // The first callback for a feature creates its list; later ones append, and the same
            // callback added twice runs twice.
            if (list == null)
            {
                list = new List<ActionCallback>();
                myUnbindMap.Add(feature, list);
            }

            list.Add(eventHandler);
        }

        public DescriptorHandler myOnBindDelegate;

        public override void Reset()
        {
            UnbindAll();
            myGameObjectDescriptor = null;
            myOnBindDelegate = null;
        }

        public static readonly int index = ComponentMetaRegistry.Register(typeof(EntityBindings)).GetIndex();
    }
}
