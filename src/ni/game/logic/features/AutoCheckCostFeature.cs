/*
 * Runs the feature's actions automatically whenever its cost condition holds, or, with revert set,
 * whenever it fails. Binding stores a Listener on the entity's blackboard under a key unique to
 * the feature id. The Listener subscribes to the logic variable of each cost entry, checks the
 * condition once at construction, and rechecks on every value change. Rebinding detaches the
 * previous Listener first, and unbind detaches it and removes it from the blackboard.
 */
using ni.game.based;
using ni.serialization;
using System.Collections.Generic;
using ni.utils.calc;
using ni.utils.str;
using UnityEngine;
using Tweening;
using EditorEvents;
using Editor;
using Audio;

namespace ni.game.logic.features
{
    public class AutoCheckCostFeature : FeatureBase
    {
        private bool myIsRevertCondition;
        private Str myDataId;
        private static readonly Str str_AutoCheckCostFeatureData = Str.create("AutoCheckCostFeatureData");

        private class Listener
        {
            private AutoCheckCostFeature myFeature;
            private ForwardingEntity myEntity;
            private bool myUnbinded = false;
            /// <summary>
            /// One callback per cost variable; each marks the listener as unbound and removes its
            /// value listener.
            /// </summary>
            private List<ActionCallback> myUnbinders = new List<ActionCallback>();

            public Listener(AutoCheckCostFeature feature, ForwardingEntity entity)
            {
                myFeature = feature;
                myEntity = entity;
                List<CalcVarBase> calcVars = myFeature.getCost();
                for(int i = 0; i < calcVars.Count; i++)
                {
                    CalcVarBase calcVar = calcVars[i];
                    ulong listenerId = GameContext.logicManager.getVariable(calcVar.getName()).addValueListener(listener);
                    myUnbinders.Add(() => {
                        myUnbinded = true;
                        calcVar.removeValueListener(listenerId);
                    });
                }

                // Checking once at creation lets a condition that is already met (or, with revert,
                // already failing) act without waiting for a value change.
                bool canDo = myFeature.canDoActions();
                if(!myFeature.myIsRevertCondition & canDo)
                {
                    myFeature.doActions(myEntity);
                }
                else if(myFeature.myIsRevertCondition && !canDo)
                {
                    myFeature.doActions(myEntity);
                }
            }

            public void listener(CalcVarBase calcVar, float oldValue, float newValue)
            {
                // Once any unbinder has run, later change notifications are ignored.
                if(myUnbinded)
                {
                    return;
                }
                if(!myFeature.myIsRevertCondition && myFeature.canDoActions())
                {
                    myFeature.doActions(myEntity);
                }
                else if(myFeature.myIsRevertCondition && !myFeature.canDoActions())
                {
                    myFeature.doActions(myEntity);
                }
            }

            public void unbind()
            {
                if (myUnbinders != null)
                {
                    for (int i = 0; i < myUnbinders.Count; i++)
                    {
                        myUnbinders[i]();
                    }
                }
            }
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            myIsRevertCondition = json.getBool("revert");
            // Appending the feature id gives several instances on one entity separate blackboard
            // entries.
            myDataId = Str.create(str_AutoCheckCostFeatureData.String + id.ToString());
        }

        public override void bind(ForwardingEntity entity)
        {
            base.bind(entity);

            BlackboardComponent cb= entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            // A Listener left from an earlier bind is detached before being replaced, so its value
            // listeners stop acting.
            Listener listener = cb.myBlackboard.get(myDataId) as Listener;
            if(listener != null)
            {
                listener.unbind();
            }
            cb.myBlackboard.set(myDataId, new Listener(this, entity));
        }

        public override void unbind(ForwardingEntity entity)
        {
            base.unbind(entity);
            BlackboardComponent cb = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            Listener listener = cb.myBlackboard.get(myDataId) as Listener;
            if(listener != null)
            {
                listener.unbind();
                cb.myBlackboard.remove(myDataId);
            }
        }
    }
}
