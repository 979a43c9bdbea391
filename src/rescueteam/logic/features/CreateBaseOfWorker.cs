/*
 * Registers a worker role. It installs a factory that builds running workers with the run-to-work
 * behaviour tree, and it tells the work queue how many workers of that role it may use. The count
 * comes from a logic variable named after the role when one exists, and from actorCount otherwise.
 * A registerWorkerRole event then announces the role before complete is called.
 */
using ni.game.logic;
using ni.game.units;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.str;
using ni.ai.b3;
using ni.utils.calc;
using ni.game.logic.workqueue;
using ni.game.based;
using ni.animation.mesh;

using EditorEvents;
using Editor;
using ni.game.gameresources.events;
using Tweening;
using Audio;

namespace rescueteam.logic.features
{
    public class CreateBaseOfWorker : ActionBase {
        Str myActorRole = Str.Empty;
        int myActorCount;

        public override void loadFromJson(JsonSerializer json) {
            base.loadFromJson(json);

            myActorRole = json.getStr("actorRole");
            // Defaults to 20 when actorCount is absent.
            myActorCount = json.getInt("actorCount", 20);
        }

        public override ActionBase createInstance() {
            return new CreateBaseOfWorker();
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete) {
            base.process(feature, entity, complete);

            // The lambda runs later, each time the descriptor manager invokes it for this role.
            // Every call builds a new entity in the run0 sequence and inserts its brain.
            GameContext.gameObjectDescriptorManager.registerRoleFabric(myActorRole, () => {
                ForwardingEntity e = null;
                e = EELevelObject.createEntityForAnimator(myActorRole, SystemStrings.str_run0, null, SequenceSwitchType.Normal);
                UnitsManager.insertBrain(e, AIEngine.getBTree(SystemStrings.str_runToWork));
                e.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index).Animator().setSequence(SystemStrings.str_run0, SequenceSwitchType.Normal);
                
                return e;
            });

            // A logic variable with the same name as the role takes precedence over actorCount.
            CalcVarBase v = GameContext.logicManager.tryGetVariable(myActorRole);
            if (v != null) {
                UnitWorkQueue.registerWorkersAmount(myActorRole, (int)v.getValue());
            } else {
                UnitWorkQueue.registerWorkersAmount(myActorRole, myActorCount);
            }
            GameContext.eventRouter.fireEvent(new ActionEvent("registerWorkerRole"));

            complete();
        }
    }
}
