/*
 * Removes one label, or all labels, from either the acting entity or an entity stored in its
 * blackboard.
 */
using Audio;
using Editor;
using EditorEvents;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;

namespace ni.game.logic.actions
{
    public class RemoveLabelAction : ActionBase
    {
        private Str myVar;
        private Str myActionTarget;
        private Str myLabel;
        private bool myClearAll;

        public override ActionBase createInstance()
        {
            return new RemoveLabelAction();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            myVar = actionJson.getStr("var");
            myActionTarget = actionJson.getStr("actionTarget");
            myLabel = actionJson.getStr("label");
            myClearAll = actionJson.getBool("clearAll", false);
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
                ForwardingEntity targetEntity = null;
                // When actionTarget equals byVar, the target is read from the blackboard variable
                // named by "var". Any other value, including none, targets the acting entity.
                if (myActionTarget == SystemStrings.str_byVar)
                {
                    var blackboard = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
                    if (blackboard != null)
                    {
                        // The "as" cast gives null when the stored value is not a
                        // ForwardingEntity, and a null target skips the removal below.
                        targetEntity = blackboard.myBlackboard.get(myVar) as ForwardingEntity;
                    }
                }
                else
                {
                    targetEntity = entity;
                }

                if (targetEntity != null)
                {
                    var labelEntity = targetEntity.GetComponent<LabelComponent>(LabelComponent.index);
                    if (labelEntity != null)
                    {
                        // clearAll goes through the static RemoveEntityLabels with the entity
                        // rather than through the component instance; the single label name is
                        // then not used.
                        if (myClearAll)
                        {
                            LabelComponent.RemoveEntityLabels(targetEntity);
                        }
                        else
                        {
                            labelEntity.RemoveLabel(myLabel);
                        }
                    }
                }
            }

            // Also runs when no target or LabelComponent was found.
            complete.Invoke();
        }
    }
}
