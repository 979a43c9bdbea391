/*
 * Runs two independent timed productions on an entity. Item production waits one period, spawns a
 * new entity and animates it from the building to a spawn dot. It then marks the building's
 * blackboard, so no new timer starts while that mark is set; a ProducedItemRemovedEvent for the
 * building retries. Auto production repeats forever: on each cycle it commits parsed variable
 * expressions and fires a ResourcesAddedEvent. An optional owner entity is created or destroyed
 * around these steps, present either during production or after it. Unbinding cancels both timers,
 * removes the owner and drops the event listener.
 */
using App;
using Collections;
using Editor;
using EditorEvents;
using Tweening;
using ni.events;
using ni.game.based;
using ni.game.gameresources.events;
using ni.game.logic.actions;
using ni.game.logic.workqueue;
using ni.game.spots;
using ni.game.tutorial;
using ni.game.units;
using ni.serialization;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using System.Collections.Generic;
using UnityEngine;

namespace ni.game.logic.features
{
    public class ProductionFeature : FeatureBase
    {
        /// <summary>
        /// Both ids come from the shared static counter, giving each feature instance two distinct
        /// keys for its timers on the entity's blackboard.
        /// </summary>
        public readonly int myItemProductionId = FeatureBase._idGenerator++;
        public readonly int myAutoProductionId = FeatureBase._idGenerator++;

        private bool isItemProductionEnabled;
        /// <summary>
        /// The period is in milliseconds, because TimerTween divides it by 1000. For example, 5000
        /// becomes 5 seconds, then scaled by myTimerCoeff.
        /// </summary>
        private int myItemProductionPeriod;
        public int itemProductionPeriod { get { return myItemProductionPeriod; } set { myItemProductionPeriod = value; } }
        private Str myItemProductionItemName;

        private bool isAutoProductionEnabled;
        private int myAutoProductionPeriod;
        public int autoProductionPeriod { get { return myAutoProductionPeriod; } set { myAutoProductionPeriod = value; } }
        /// <summary>
        /// Holds ';'-separated entries of the form name+value or name+$variable, as
        /// fireResourceAddedEvent parses them.
        /// </summary>
        private Str myAutoProductionVariablesStr;
        private ActionList<CalcVarOperation> myAutoProductionExpressions = new ActionList<CalcVarOperation>(8);
        public List<CalcVarBase> myAutoProductionVariables = new List<CalcVarBase>();

        /// <summary>
        /// When true, the owner exists while the timer runs and is destroyed once the item appears.
        /// When false, it appears with the item and is destroyed when the item is removed.
        /// </summary>
        private bool isOwnerDuringProduction;
        private Str myOwnerName;

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            isItemProductionEnabled = json.getBool("itemProductionEnabled", false);

            myItemProductionPeriod = json.getInt("itemProductionPeriod", 0);
            myItemProductionItemName = json.getStr("itemProductionItemName");

            isAutoProductionEnabled = json.getBool("autoProductionEnabled", false);
            myAutoProductionPeriod = json.getInt("autoProductionPeriod", 0);
            myAutoProductionVariablesStr = json.getStr("autoProductionVariablesString");

            // Parses the string once at load into the expressions committed on each
            // auto-production cycle and the variables they touch.
            SerializerHelper.createExpressionsAndVariablesFromString(myAutoProductionVariablesStr.String, myAutoProductionExpressions, myAutoProductionVariables);

            isOwnerDuringProduction = json.getBool("ownerDuringProduction", false);
            myOwnerName = json.getStr("ownerName");
        }

        public override void bind(ForwardingEntity entity)
        {
            base.bind(entity);

            EntityBindings lifeCycleComponent = entity.GetComponent<EntityBindings>(EntityBindings.index);
            BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);

            // Stays null when item production is disabled, so the unbind callback skips unlisten.
            IListenerHolder itemRemovedHolder = null;

            if (isAutoProductionEnabled)
            {
                bindAutoProduction(entity);
            }

            if (isItemProductionEnabled)
            {
                resolveOwnerOnBind(entity);
                bindItemProduction(entity);
                // The event matches only this exact building, by reference. On a match, the owner
                // state is adjusted for the removal and the timer is retried; bindItemProduction
                // still returns early if the building's item-production flag remains "yes".
                itemRemovedHolder = GameContext.eventRouter.registerListener<ProducedItemRemovedEvent>(delegate (ProducedItemRemovedEvent evt)
                {
                    if ((object)evt.myBuilding == (object)entity)
                    {
                        GameContext.getLogger(LogLevel.db)?.log("blue", "ProducedItemRemovedEvent for  entity: " + ni.utils.EntityUtils.getEntityNameForLog(entity));
                        resolveOwnerItemRemoved(entity);
                        bindItemProduction(entity);
                    }
                });
            }

            // The unbind key is written before the timers are cancelled, then the owner is
            // destroyed and the listener detached.
            lifeCycleComponent.AddUnbind(this, delegate 
            {
                blackboardComponent.myBlackboard.set(myUnbindKey, SystemStrings.str_unbinded);
                cancelTimerTween(blackboardComponent, myItemProductionId, myStrWorkProgressBar);
                cancelTimerTween(blackboardComponent, myAutoProductionId);
                removeOwner(entity);

                if (itemRemovedHolder != null)
                {
                    itemRemovedHolder.unlisten();
                }
            });
        }

        /// <summary>
        /// This is the item timer's completion path: spawn the item, switch the owner for the "item
        /// exists" state, then drop the finished non-repeating timer from the blackboard.
        /// </summary>
        public void produceResource(ForwardingEntity entity)
        {
            BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            createItem(entity);

            resolveOwnerItemCreation(entity);

            FeatureBase.removeTimer(blackboardComponent, myItemProductionId, myStrWorkProgressBar);
        }

        private void bindItemProduction(ForwardingEntity entity)
        {
            GameContext.getLogger(LogLevel.db)?.log("blue", "bindItemProduction for  entity: " + ni.utils.EntityUtils.getEntityNameForLog(entity));

            BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);

            // writeBlackBoardInfo sets this flag once an item is finished, so while it reads "yes"
            // no new timer starts and at most one produced item waits per building.
            if ((blackboardComponent.myBlackboard.get(SystemStrings.str_itemProduction) as string) == SystemStrings.str_yes.String)
                return;

            // The timer does not repeat. Its progress callback feeds the 0..1 value to the
            // progress bar, and completion produces the item.
            TimerTween tween = new TimerTween(myItemProductionPeriod, delegate (float value)
            {
                FeatureBase.updateProgressBar(blackboardComponent, value, myStrWorkProgressBar);
            }, delegate
            {
                produceResource(entity);
            }, false, myTimerCoeff);
            tween.start();

            addTimer(blackboardComponent, myItemProductionId, tween);
            setupTimerProgressBar(entity, SystemStrings.str_timerProgressBarHover);
        }

        /// <summary>
        /// Returns the auto timer's full duration in seconds (base time times speed coefficient),
        /// not the time left, or 0 when no timer is stored. For example, a period of 5000 with
        /// coefficient 0.5 gives 2.5.
        /// </summary>
        public float getAutoTimerTweenTimeInSeconds(ForwardingEntity entity)
        {
            BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            TimerTween tween = FeatureBase.getTimerTweenForFeature(blackboardComponent, myAutoProductionId);

            if (tween != null)
            {
                return tween.getTime();
            }
            return 0;
        }

        /// <summary>
        /// Same as the auto variant, for the item timer; it yields 0 while an item waits and no
        /// timer is stored.
        /// </summary>
        public float getItemTimerTweenTimeInSeconds(ForwardingEntity entity)
        {
            BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            TimerTween tween = FeatureBase.getTimerTweenForFeature(blackboardComponent, myItemProductionId);

            if (tween != null)
            {
                return tween.getTime();
            }
            return 0;
        }

        /// <summary>
        /// An owner is created exactly when "item already produced" differs from "owner during
        /// production". For example, after a reload with an item still waiting and
        /// isOwnerDuringProduction false, the owner is created to match the post-production state.
        /// </summary>
        private void resolveOwnerOnBind(ForwardingEntity entity)
        {
            if (!Str.isNullOrEmpty(myOwnerName))
            {
                var isProductionStartedEarlier = ((entity.GetComponent<BlackboardComponent>(BlackboardComponent.index).myBlackboard.get(SystemStrings.str_itemProduction) as string) == SystemStrings.str_yes.String);
                if (!isProductionStartedEarlier && isOwnerDuringProduction)
                {
                    createOwner(entity);
                }
                else if (isProductionStartedEarlier && !isOwnerDuringProduction)
                {
                    createOwner(entity);
                }
            }
        }

        /// <summary>
        /// Once the item exists, a production-time owner leaves and a post-production owner
        /// arrives.
        /// </summary>
        private void resolveOwnerItemCreation(ForwardingEntity entity)
        {
            if (!Str.isNullOrEmpty(myOwnerName))
            {
                if (isOwnerDuringProduction)
                {
                    removeOwner(entity);
                }
                else
                {
                    createOwner(entity);
                }
            }
        }

        /// <summary>
        /// This is the reverse of resolveOwnerItemCreation: removing the item brings back a
        /// production-time owner or dismisses a post-production one.
        /// </summary>
        private void resolveOwnerItemRemoved(ForwardingEntity entity)
        {
            if (!Str.isNullOrEmpty(myOwnerName))
            {
                if (isOwnerDuringProduction)
                {
                    createOwner(entity);
                }
                else
                {
                    removeOwner(entity);
                }
            }
        }

        private void createItem(ForwardingEntity entity)
        {
            EntityBindings lifeCycleComponent = entity.GetComponent<EntityBindings>(EntityBindings.index);
            // A nonzero z on the spawn dot is added to the building's layer, truncated to int. For
            // example, layer 10 with z 2.7 gives layer 12; without the dot, or with z 0, the item
            // shares the building's layer.
            ForwardingEntity newEntity = GameContext.gameObjectDescriptorManager.createAndBindEntity(myItemProductionItemName);
            ObjectTransform positionComponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            ObjectTransform newEntityPositionComponent = newEntity.GetComponent<ObjectTransform>(ObjectTransform.index);
            Dot spawnDot = DotComponent.FindDotOnEntity((Entity)entity, SystemStrings.str_spawn_item);
            if (spawnDot != null && spawnDot.myPosition.z != 0)
            {
                newEntityPositionComponent.SetLayer(positionComponent.GetLayer() + (int) spawnDot.myPosition.z);
            }
            else
            {
                newEntityPositionComponent.SetLayer(positionComponent.GetLayer());
            }

            NameComponent descriptionComponent = newEntity.GetComponent<NameComponent>(NameComponent.index);
            descriptionComponent.SetNameComponentData(myItemProductionItemName);

            // The start point uses the small selector dot if present, otherwise the big one,
            // otherwise the building position itself.
            Dot destinationDot = DotComponent.FindDotOnEntity((Entity)entity, SystemStrings.str_smallSelector);
            if (destinationDot == null)
            {
                destinationDot = DotComponent.FindDotOnEntity((Entity)entity, SystemStrings.str_bigSelector);
            }

            Vector3 localItemOnBuildingPosition = positionComponent.GetPosition3D();
            Vector3 itemOnBuildingPosition = destinationDot == null ? localItemOnBuildingPosition : localItemOnBuildingPosition + destinationDot.myPosition;

            Vector3 proSpawnDot = DotComponent.GetDotPosition((Entity)entity, SystemStrings.str_spawn_item);
            ComponentUtils.WithZ(itemOnBuildingPosition, proSpawnDot.z);
            // The item moves along a path from the building point to the spawn dot. When no tween
            // is built, finishProcess runs at once instead of in the tween callback.
            ITweener tween = TweenFactory.BuildEntityPathTween((Entity)newEntity, itemOnBuildingPosition, proSpawnDot, true, 0.3f, null);
            if (tween != null)
            {
                tween.SetCallback(delegate
                {
                    finishProcess(entity, newEntity);
                });
                tween.Rewind();
                TweenManager.addTween(tween);

                // Registering the tween under the produce key on the building's TweenController
                // lets other code look it up by name.
                entity.GetComponent<TweenController>(TweenController.index).AddTween(SystemStrings.str_produceTween, tween);
            }
            else
            {
                finishProcess(entity, newEntity);
            }

            MeshAnimationComponent viewComponent = newEntity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);

            // Newly spawned items follow the tutorial's darkened look when that mode is on.
            if (TutorialManager.isDarkenMode)
            {
                viewComponent.Animator().setDarken(true, false);
            }

            lifeCycleComponent.AddUnbind(this, delegate {
                if (tween != null && !tween.IsRunning())
                {
                    tween.Stop(false);
                }
            });

            // The trail effect appears only if the building has a ParticlesComponent. The item is
            // first moved to the start point so the particles begin there, and the particles are
            // offset to z -100 relative to the item.
            ParticlesComponent particleComponent = entity.GetComponent<ParticlesComponent>(ParticlesComponent.index);
            if (particleComponent != null)
            {
                newEntityPositionComponent.GetBaseObject().transform.localPosition = itemOnBuildingPosition;
                newEntityPositionComponent.SetPosition(itemOnBuildingPosition);

                ParticlesObject particles = ParticlesEffects.trailParticleSystem();
                newEntityPositionComponent.GetBaseObject().addChild(particles);
                particles.transform.localPosition = ComponentUtils.WithZ(particles.transform.localPosition, -100);
                particleComponent.AddParticle(ni.utils.str.Str.create("test"), particles);
                particles.play();
            }
        }

        /// <summary>
        /// Runs after the move animation or immediately. It places the item at the spawn dot and
        /// refreshes its parts for its layer, records the building as creator, binds it, links the
        /// two blackboards and announces the new entity.
        /// </summary>
        private void finishProcess(ForwardingEntity entity, ForwardingEntity newEntity)
        {
            ObjectTransform newEntityPositionComponent = newEntity.GetComponent<ObjectTransform>(ObjectTransform.index);

            UnitsManager.placeEntityAtDot(newEntity, SystemStrings.str_spawn_item, entity);
            newEntityPositionComponent.GetBaseObject().updateUpPartsPosition(newEntityPositionComponent.GetLayer(), newEntityPositionComponent.y);

            EntityUtils.setBlackboardValue(newEntity, SystemStrings.str_creator, entity);
            GameContext.gameObjectDescriptorManager.bindEntity(newEntity, null, true);

            writeBlackBoardInfo(entity, newEntity);
            GameContext.eventRouter.fireEvent(new EntityCreatedEvent(newEntity, entity));
        }

        /// <summary>
        /// Links the item and building both ways and sets the flag that blocks bindItemProduction
        /// until the flag is changed.
        /// </summary>
        private void writeBlackBoardInfo(ForwardingEntity entity, ForwardingEntity newEntity)
        {
            BlackboardComponent buildingBlackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            BlackboardComponent itemBlackboardComponent = newEntity.GetComponent<BlackboardComponent>(BlackboardComponent.index);

            itemBlackboardComponent.myBlackboard.set(SystemStrings.str_building, entity);
            buildingBlackboardComponent.myBlackboard.set(SystemStrings.str_itemCreated, newEntity);
            buildingBlackboardComponent.myBlackboard.set(SystemStrings.str_itemProduction, SystemStrings.str_yes.String);
        }

        /// <summary>
        /// An existing owner key makes this a no-op, so repeated calls do not spawn duplicates.
        /// </summary>
        private void createOwner(ForwardingEntity entity)
        {
            BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);

            if (blackboardComponent.myBlackboard.containsKey(SystemStrings.str_owner))
            {
                return;
            }

            ForwardingEntity owner = GameContext.gameObjectDescriptorManager.createAndBindEntity(myOwnerName);
            ObjectTransform ownerPositionComponent = owner.GetComponent<ObjectTransform>(ObjectTransform.index);
            ObjectTransform entityPositioncomponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);

            // Layering follows the same rule as items, but uses the character spawn dot.
            Dot spawnDot = DotComponent.FindDotOnEntity((Entity)entity, SystemStrings.str_spawn_character);
            if (spawnDot != null && spawnDot.myPosition.z != 0)
            {
                ownerPositionComponent.SetLayer(entityPositioncomponent.GetLayer() + (int)spawnDot.myPosition.z);
            }
            else
            {
                ownerPositionComponent.SetLayer(entityPositioncomponent.GetLayer());
            }

            UnitsManager.placeEntityAtDot(owner, SystemStrings.str_spawn_character, entity);
            ownerPositionComponent.GetBaseObject().updateUpPartsPosition(ownerPositionComponent.GetLayer(), ownerPositionComponent.y);

            EntityUtils.setBlackboardValue(owner, SystemStrings.str_creator, entity);
            GameContext.gameObjectDescriptorManager.bindEntity(owner, null, true);

            blackboardComponent.myBlackboard.set(SystemStrings.str_owner, owner);

            MeshAnimationComponent viewComponent = owner.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);

            if (TutorialManager.isDarkenMode)
            {
                viewComponent.Animator().setDarken(true, false);
            }

            // Fires only when an owner was actually created, with the building as the source
            // entity.
            GameContext.eventRouter.fireEvent(new EntityCreatedEvent(owner, entity));
        }

        /// <summary>
        /// Destroys the stored owner and clears the key. Nothing happens when no owner is stored,
        /// so calling it at unbind is harmless.
        /// </summary>
        private void removeOwner(ForwardingEntity entity)
        {
            BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            if (blackboardComponent.myBlackboard.containsKey(SystemStrings.str_owner) && blackboardComponent.myBlackboard.get(SystemStrings.str_owner) != null)
            {
                EntityUtils.destroyGameplayEntity(blackboardComponent.myBlackboard.get(SystemStrings.str_owner) as ForwardingEntity);
                blackboardComponent.myBlackboard.remove(SystemStrings.str_owner);
            }
        }

        private void bindAutoProduction(ForwardingEntity entity)
        {
            BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);

            // The timer repeats and has no progress callback. Each cycle commits every parsed
            // expression in order, then reports the gains.
            TimerTween tween = new TimerTween(myAutoProductionPeriod, null, delegate
            {
                for (int i = 0; i < myAutoProductionExpressions.size(); i++)
                {
                    myAutoProductionExpressions.get(i).commit();
                }

                fireResourceAddedEvent(entity);

            }, true, myTimerCoeff);
            tween.start();

            addTimer(blackboardComponent, myAutoProductionId, tween);
        }

        /// <summary>
        /// Re-parses the raw string on each call. Entries without '+' are skipped. A value starting
        /// with '$' is replaced by the current float value of that logic variable. For example,
        /// "gold+5;wood+$rate" reports gold 5 and wood equal to rate's value at that moment. The
        /// event carries the building's world position.
        /// </summary>
        private void fireResourceAddedEvent(ForwardingEntity entity)
        {
            List<CalcVarBase> resourceList = new List<CalcVarBase>();
            var variables = myAutoProductionVariablesStr.split(';');
            foreach (Str variable in variables)
            {
                if (variable.String.Contains("+"))
                {
                    CalcVarBase resourceChange;
                    var splited = variable.split('+');
                    if (splited[1].String.StartsWith("$"))
                    {
                        CalcVarBase var = GameContext.logicManager.getVariable(Str.create(splited[1].String.Substring(1)));
                        resourceChange = new CalcVarFloat(splited[0], TypeConvert.asFloat(var.getValue()));
                    }
                    else
                    {
                        resourceChange = CalcVarBase.createFromStringValue(splited[0], splited[1].String);
                    }
                    resourceList.Add(resourceChange);
                }
            }

            GameContext.eventRouter.fireEvent(new ResourcesAddedEvent(resourceList, entity.GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject().transform.position));
        }

        public Str getItemProductionItemName()
        {
            return myItemProductionItemName;
        }

        public Str getOwnerName()
        {
            return myOwnerName;
        }
    }
}
