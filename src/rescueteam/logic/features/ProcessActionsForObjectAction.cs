/*
 * Runs a nested list of actions on every entity that has a given role, and reports completion only
 * after all of them have finished. loadFromJson builds the nested actions through ActionFabric.
 * process fans them out to each entity and joins their callbacks with a shared counter.
 */
using System;
using System.Collections.Generic;

using ni.game.logic;
using ni.game.units;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.str;
using ni.game.based;

using Collections;
using EditorEvents;
using Tweening;
using Audio;

namespace rescueteam.logic.features
{
    public class ProcessActionsForObjectAction : ActionBase
    {
        readonly ActionList<ActionBase> myActions = new ActionList<ActionBase>(8);
        Str myTargerRole;

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);

            // The role defaults to Str.Empty when the key is missing.
            myTargerRole = json.getStr("role", Str.Empty);

            JsonSerializer.Array actionsJson = json.getArray("actions");
            if (actionsJson != null)
            {
                for (int i = 0; i < actionsJson.size(); i++)
                {
                    JsonSerializer j = actionsJson.getItem(i);

                    myActions.add(ActionFabric.loadFromJson(j));
                }
            }
        }


        public override ActionBase createInstance()
        {
            return new ProcessActionsForObjectAction();
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);

            if (checkAllConditions(entity))
            {
                // The role's entities are copied into a new list before any nested action runs.
                List<ForwardingEntity> entities = new List<ForwardingEntity>(GameContext.gameObjectDescriptorManager.getEntitiesWithRole(myTargerRole));

                if (entities == null || entities.Count == 0)
                {
                    // With no matching entities, complete is called at once, because no callback
                    // would ever decrement the counter.
                    complete();
                    return;
                }

                // This countdown is shared by every callback. With 3 entities, complete fires on
                // the third finish, in whatever order the finishes arrive. If a nested list never
                // calls back, complete never runs.
                int left = entities.Count;
                for (int i = 0; i < entities.Count; i++)
                {
                    ActionBase.processAllActions(feature, myActions, entities[i], delegate () { if (--left == 0) complete(); });
                }
            }
            else
            {
                complete();
            }
        }
    }
}
