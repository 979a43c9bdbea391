/*
 * Game action that adds workers of a configured role to the base, with the role and a first-spawn
 * variable read from the JSON keys actorRole and firstSpawnVar. When the action's conditions hold,
 * it either increments the first-spawn variable or registers extra workers and announces the new
 * at-base count. The completion callback runs in every case.
 */
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.str;
using EditorEvents;
using Audio;
using ni.game.logic.workqueue;

using Tweening;

namespace rescueteam.logic.actions {
    public class AddActorToBase : ActionBase {
        
        private Str myActorRole;
        private Str myFirstSpawnVar;

        public override ActionBase createInstance() {
            return new AddActorToBase();
        }

        public override void loadFromJson(JsonSerializer json) {
            base.loadFromJson(json);

            this.myActorRole = json.getStr("actorRole");
            this.myFirstSpawnVar = json.getStr("firstSpawnVar");
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete) {
            base.process(feature, entity, complete);
          
            if (checkAllConditions(entity)) {
                // The first-spawn branch applies only while no worker of the role exists yet; with
                // an empty variable name, the role gets booster workers even from zero.
                if (UnitWorkQueue.getTotalWorkersCount(this.myActorRole) == 0 && this.myFirstSpawnVar != Str.Empty) {
                    GameContext.logicManager.getVariable(this.myFirstSpawnVar).inc();
                } else {
                    UnitWorkQueue.registerWorkersAmount(this.myActorRole, GameConfig.BoosterWorkerAdd);
                    GameContext.eventRouter.fireEvent<WorkersAmountAtBaseChangedEvent>(new WorkersAmountAtBaseChangedEvent(this.myActorRole, UnitWorkQueue.getWorkersAtBaseCount(this.myActorRole)));
                    GameContext.eventRouter.fireEvent(new ni.game.gameresources.events.ActionEvent("registerWorkerRole"));
                }
            }

            complete.Invoke();
        }
    }
}
