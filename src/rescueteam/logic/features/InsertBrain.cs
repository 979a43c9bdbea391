/*
 * Gives an entity a starting behaviour-tree task, named by startBrainTask in JSON, through
 * UnitsManager.setTaskToBrain, and then completes at once.
 */
using ni.game.logic;
using ni.game.units;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.str;
using ni.ai.b3;

using EditorEvents;
using Audio;

namespace rescueteam.logic.features {
    public class InsertBrain : ActionBase {
        Str myStartBrainTask;
        
        public override void loadFromJson(JsonSerializer json) {
            base.loadFromJson(json);

            myStartBrainTask = json.getStr("startBrainTask");
        }

        public override ActionBase createInstance() {
            return new InsertBrain();
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete) {
            base.process(feature, entity, complete);
            
            // With no task name the entity's brain is left untouched, but complete still runs.
            if (!Str.isNullOrEmpty(myStartBrainTask)) {
                UnitsManager.setTaskToBrain(entity, AIEngine.getBTree(myStartBrainTask));
            }

            complete();
        }
    }
}
