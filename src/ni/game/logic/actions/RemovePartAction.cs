/*
 * Detaches a named part from the entity's mesh animator and destroys it through the gameplay
 * processor.
 */
using Audio;
using Editor;
using EditorEvents;
using ni.game.based;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using Tweening;

namespace ni.game.logic.actions
{
    public class RemovePartAction : ActionBase
    {
        private Str myPartName;

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            myPartName = json.getStr("partName");
        }

        public override ActionBase createInstance()
        {
            return new RemovePartAction();
        }

        public override void process(ni.game.logic.features.FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);

            if (checkAllConditions(entity))
            {
                var animationComponent = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
                var mesh = animationComponent.Animator();
                // An empty name, or a part that is not on the mesh, leaves the mesh unchanged.
                if (!Str.isNullOrEmpty(myPartName) && mesh.getPart(myPartName) != null)
                {
                    var part = mesh.getPart(myPartName);
                    mesh.removePart(part);
                    // Removal from the mesh is immediate, while destruction is scheduled with zero
                    // delay. The isAlive check skips parts already destroyed by the time the job
                    // runs.
                    GameContext.gameplayProcessor.Schedule(0, delegate
                    {
                        if (part.isAlive())
                        {
                            part.destroy();
                        }
                    }, "destroy part(AddPartAction)");
                }
            }

            complete.Invoke();
        }
    }
}
