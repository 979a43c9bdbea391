/*
 * Copies the positions of all dots on an entity into that entity's blackboard, so later actions
 * can read them by name.
 */
using ni.game.logic;
using ni.game.units;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.str;

using Editor;
using EditorEvents;
using Collections;
using App;
using Audio;
using ni.game.spots;
using UnityEngine;

namespace rescueteam.logic.features
{
    public class SaveDotPositionsToBlackBoardAction : ActionBase
    {
        static readonly Str str_position = Str.create("Position");
        public override ActionBase createInstance()
        {
            return new SaveDotPositionsToBlackBoardAction();
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);

            if(checkAllConditions(entity))
            {
                DotComponent ddc = entity.GetComponent<DotComponent>(DotComponent.index);
                BlackboardComponent bbc = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);

                IGenericIndexed<Dot> dots = ddc.GetDots();
                for(int i = 0; i < dots.size(); i++)
                {
                    Vector3 result = DotComponent.GetDotPosition((Entity)entity, dots.get(i).myData);

                    // The key is the dot's name followed by "Position", so a dot named "door" is
                    // stored as "doorPosition".
                    bbc.myBlackboard.set(Str.create(dots.get(i).myData.String + str_position.String), result);
                }
            }

            // Runs whether or not the conditions held.
            complete();
        }
    }
}
