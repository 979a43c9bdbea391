/*
 * Looks up the entities holding the "target" role when the action runs, not at load, and places
 * the acting entity at the named dot of the first one; complete is called whether or not a move
 * was made.
 */
using System.Collections.Generic;
using Audio;
using EditorEvents;
using ni.game.logic.features;
using ni.game.units;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using Tweening;

namespace ni.game.logic.actions
{
    /// <summary>Puts the entity at once at the "targetDot" of the first entity with the "target" role.</summary>
    public class TeleportAction : ActionBase
    {
        private Str myTarget;
        private Str myTargetDot;

        public override ActionBase createInstance()
        {
            return new TeleportAction();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            myTarget = actionJson.getStr("target");
            myTargetDot = actionJson.getStr("targetDot");
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (EntityUtils.isEntityValid(entity) && checkAllConditions(entity))
            {
                List<ForwardingEntity> targets = GameContext.gameObjectDescriptorManager.getEntitiesWithRole(myTarget);
                // No target with the role, or a null list, leaves the entity where it is.
                if (targets != null && targets.Count > 0)
                {
                    // With several targets, the one used follows the order of the list the manager
                    // returns.
                    UnitsManager.placeEntityAtDot(entity, myTargetDot, targets[0]);
                }
            }
            complete();
        }
    }
}
