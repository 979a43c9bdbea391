/*
 * Adds a label to the target entity and announces it with an AddLabelActionEvent carrying the
 * label and the entity. The label comes from the "label" field. The event fires only when the
 * conditions pass and the entity has a LabelComponent, and complete is called on every path.
 */
using Audio;
using Editor;
using EditorEvents;
using ni.events;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using Tweening;

namespace ni.game.logic.actions
{
    public class AddLabelActionEvent : AbstractEvent
    {
        public ForwardingEntity entity;

        public Str label;

        public AddLabelActionEvent(Str label, ForwardingEntity entity)
        {
            this.label = label;
            this.entity = entity;
        }
    }

    public class AddLabelAction : ActionBase
    {
        private Str myLabel;

        public override ActionBase createInstance()
        {
            // Copies the label, though ActionFabric loads it again from JSON right after creating
            // the instance.
            return new AddLabelAction {myLabel = myLabel};
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            myLabel = actionJson.getStr("label");
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);

            if (!EntityUtils.isEntityValid(entity))
            {
                complete();
                return;
            }

            if (checkAllConditions(entity))
            {
                LabelComponent labelComponent = entity.GetComponent<LabelComponent>(LabelComponent.index);
                if (labelComponent != null)
                {
                    labelComponent.AddLabel(this.myLabel);
                    GameContext.eventRouter.fireEvent(new AddLabelActionEvent(this.myLabel, entity));
                }
            }

            complete();
        }
    }
}
