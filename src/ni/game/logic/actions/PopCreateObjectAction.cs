/*
 * Takes a mesh animator from the pool by the "meshName" resource and places it on the level's grid
 * ground layer at a named dot on the acting entity. It then gives the new entity a blackboard,
 * dots, a name and a descriptor binding. PushDestroyObjectAction is the counterpart: it unbinds
 * such an entity and returns its animator to the pool.
 */
using Audio;
using Editor;
using EditorEvents;
using ni.animation.mesh;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.game.logic.actions
{
    public class PopCreateObjectAction : ActionBase
    {
        private Str myResName;
        private Str myDot;

        public override ActionBase createInstance()
        {
            return new PopCreateObjectAction();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            myResName = actionJson.getStr("meshName");
            myDot = actionJson.getStr("dot");
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (!EntityUtils.isEntityValid(entity))
            {
                complete.Invoke();
                return;
            }

            if (checkAllConditions(entity))
            {
                var meshAnimator = MeshAnimatorPool.popMeshAnimator(myResName, false);
                // Starts the pooled animator on its default sequence rather than whatever sequence
                // it was left on.
                meshAnimator.setSequence(meshAnimator.getDefaultSequence(), SequenceSwitchType.Normal);
                var e = meshAnimator.getEntity();
                var po = e.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
                if (po != null)
                {
                    var m = po.Animator();
                    m.drawGizmos(Color.red);
                    ((EELevelObject) LevelObject.getLevelObject()).GridgroundLayer.addChild(m, Vector3.zero,
                        false);
                    var pf = e.GetComponent<ObjectTransform>(ObjectTransform.index);
                    pf.SetPosition(DotComponent.GetDotPosition(entity, myDot));
                    // Places the object 0.005 lower on z than the dot itself.
                    pf.z = pf.z - 0.005f;
                    pf.ApplyTransform();
                    e.WithComponent(GameContext.entityEngine.getComponentKey<BlackboardComponent>());
                    DotComponent dotComponent = e.GetComponent<DotComponent>((ComponentKey)GameContext.entityEngine.getComponentKey<DotComponent>());
                    // Reset clears dots left from earlier use before the dots for this resource
                    // are added.
                    dotComponent.Reset();
                    dotComponent.AddGlobalDotsByOwner(myResName);
                    e.GetComponent<NameComponent>(NameComponent.index).SetNameComponentData(myObjName);
                    GameContext.gameObjectDescriptorManager.bindEntity(e);
                    // Each path invokes complete once; when the mesh animation component is
                    // missing, the popped animator is left as it is.
                    complete.Invoke();
                    return;
                }
            }

            complete.Invoke();
        }
    }
}
