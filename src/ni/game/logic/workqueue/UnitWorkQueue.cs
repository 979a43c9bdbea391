/*
 * Keeps static per-role state for a worker system: priority queues of work requests
 * (AddEntityToQueueEvent), the worker bases registered per role, and sets that track which workers
 * are at base, out of base, or free. Requests arrive through the event router. tryAddToQueue puts
 * a request in each of its actor-role queues, spends the feature cost, places a checkmark and
 * records the job. Workers then call acceptWork, which staffs the head request and hands it to the
 * role's first worker base. parkWorkerAtBase brings a worker back into the base sets and frees it
 * or destroys it, while cancelWorkOnItem undoes a queued request and refunds its cost.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using App;
using Audio;
using Collections;
using Editor;
using EditorEvents;
using ni.ai.b3;
using ni.algo.graph;
using ni.animation.mesh;
using ni.events;
using ni.game.based;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.spots;
using ni.game.units;
using ni.utils;
using ni.utils.calc;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.game.logic.workqueue
{
    /// <summary>
    /// All members are static, so queues, checkmarks and worker sets are shared across the whole
    /// game session until clearQueue or the level-completed listener resets them.
    /// </summary>
    public static class UnitWorkQueue
    {
        
        public delegate void WorkerAcceptor();

        /// <summary>
        /// Maps a marked target entity to the checkmark entity shown above it; isEntityMarked and
        /// getMarkersCount read only this map.
        /// </summary>
        private static readonly KeyValueMap<ForwardingEntity,ForwardingEntity> mapCheckMarks = new KeyValueMap<ForwardingEntity, ForwardingEntity>();
        /// <summary>
        /// Maps a target entity to its accepted request. Entries are written only through
        /// addCheckMark, so only requests with myIsActorWorkFeature set are recorded here.
        /// </summary>
        private static readonly KeyValueMap<ForwardingEntity,AddEntityToQueueEvent> mapJobs = new KeyValueMap<ForwardingEntity,AddEntityToQueueEvent>();

        //Acceptors List
        private static readonly KeyValueMap<Str,List<WorkerBaseFeature>> myWorkerAcceptors = new KeyValueMap<Str, List<WorkerBaseFeature>>();
        
        //Queue
        private static readonly KeyValueMap<Str,PriorityWorkQueue> myWorkQueue = new KeyValueMap<Str, PriorityWorkQueue>();
        
        //Workers
        private static readonly KeyValueMap<Str,int> myWorkersRemove = new KeyValueMap<Str, int>();
        /// <summary>
        /// A worker of a role is expected to sit in either the at-base set or the out-of-base set;
        /// incWorker and decWorker move it between the two.
        /// </summary>
        private static readonly KeyValueMap<Str,HashSet<ForwardingEntity>> myWorkersAtBase = new KeyValueMap<Str, HashSet<ForwardingEntity>>();
        private static readonly KeyValueMap<Str,HashSet<ForwardingEntity>> myWorkersOutOfBase = new KeyValueMap<Str, HashSet<ForwardingEntity>>();
        /// <summary>
        /// The two free sets hold the idle subset of workers, split by where the worker was when
        /// freeWorker ran; busyWorker removes from both.
        /// </summary>
        private static readonly KeyValueMap<Str,HashSet<ForwardingEntity>> myFreeWorkersAtBase = new KeyValueMap<Str, HashSet<ForwardingEntity>>();
        private static readonly KeyValueMap<Str,HashSet<ForwardingEntity>> myFreeWorkersOutOfBase = new KeyValueMap<Str, HashSet<ForwardingEntity>>();
        /// <summary>
        /// Counter changed by lockWorkers and unlockWorkers and read by getWorkersLockedCount; no
        /// other method in this class consults it.
        /// </summary>
        private static readonly KeyValueMap<Str,int> myWorkersLockedCount = new KeyValueMap<Str,int>();

        /// <summary>
        /// Scratch list reused by cancelWorkOnItem for dot lookups instead of allocating one per
        /// call; it is cleared before each role's lookup.
        /// </summary>
        private static readonly ActionList<Dot> myDotsResult = new ActionList<Dot>(8);

        /// <summary>
        /// Runs once, before the class is first used, and registers the event listeners through
        /// which requests, cancellations and checkmark changes reach this class.
        /// </summary>
        static UnitWorkQueue()
        {
            GameContext.eventRouter.registerListener<TriggerCompletedEvent>((action) =>
                                                          {
                                                              // When the level is completed, every checkmark
                                                              // entity is destroyed and announced as removed, but
                                                              // jobs and queues are left as they are.
                                                              if (action.TRIGGER_ACTION == "levelCompleted")
                                                              {
                                                                  var enumerator = mapCheckMarks.GetEnumerator();
                                                                  while (enumerator.MoveNext())
                                                                  {
                                                                      // The enumerator is non-generic, so Current has to
                                                                      // be cast back to the map's entry type.
                                                                      var entry = (KeyValueMap<ForwardingEntity,ForwardingEntity>.MapEntry)enumerator.Current;
                                                                      if (entry != null && entry.Value != null)
                                                                      {
                                                                          EntityUtils.destroyCheckmark(entry.Key,entry.Value);
                                                                          GameContext.eventRouter.fireEvent(new CheckMarkEvent(entry.Key,false,false));
                                                                      }
                                                                  }
                                                                  mapCheckMarks.clear();
                                                              }
                        
                                                          });
            // Unloading a level drops all queue, job, checkmark and worker-set state via
            // clearQueue.
            GameContext.eventRouter.registerListener<LevelUnLoadedEvent>((evt) =>
                                                       {

                                                           clearQueue();
                        
                                                       });
            
            GameContext.eventRouter.registerListener<AddEntityToQueueEvent>(tryAddToQueue);
            GameContext.eventRouter.registerListener<CancelWorkOnItemEvent>(tryCancelWorkOnItem);
            GameContext.eventRouter.registerListener<CheckMarkEvent>(checkmarkEventListenerHolder);
        }

        /// <summary>
        /// Has no body. Calling it still forces the static constructor to run, so the listeners are
        /// registered before any event is fired.
        /// </summary>
        public static void init()
        {
        }
        
        #region Resources

        /// <summary>
        /// Event entry point for new requests. markChanged is true only when result is true, so the
        /// fallback runs exactly when an actor-work request was rejected. A request that is already
        /// queued returns true and triggers nothing.
        /// </summary>
        private static void tryAddToQueue(AddEntityToQueueEvent evt)
        {
            bool markChanged;
            bool result = _tryAddToQueue(evt, out markChanged);

            if (evt.myIsActorWorkFeature && !markChanged && !result)
            {
                // Lets the entity's actor work feature react to the rejection, for example by
                // running its own "cannot queue" actions.
                ActorWorkFeature workFeature = EntityUtils.getActorWorkFeature(evt.myEntity);
                if (workFeature != null)
                {
                    workFeature.doActionsWhenCannotQueueForFork(evt.myEntity);
                }
            }
        }

        private static void tryCancelWorkOnItem(CancelWorkOnItemEvent evt)
        {
            // The event stores its entity untyped, so it is cast before looking up the job.
            tryCancelWorkOnItem((ForwardingEntity)evt.myEntity);
        }

        /// <summary>
        /// If the entity has no recorded job, acceptedJob is null and cancelWorkOnItem only removes
        /// a checkmark, without refunding or dequeuing anything.
        /// </summary>
        public static void tryCancelWorkOnItem(ForwardingEntity entity)
        {
            var acceptedJob = mapJobs.get(entity);
            cancelWorkOnItem(entity, acceptedJob);
        }

        /// <summary>
        /// Runs the descriptor's checkmarkAdded or checkmarkRemoved feature actions on the target
        /// whenever a CheckMarkEvent is fired. Those events come from addCheckMark, removeCheckMark
        /// and the level-completed listener.
        /// </summary>
        public static void checkmarkEventListenerHolder(CheckMarkEvent evt)
        {
            if (EntityUtils.isEntityValid(evt.targetEntity))
            {
                EntityBindings entityBindings = evt.targetEntity.GetComponent<EntityBindings>(EntityBindings.index);
                if (entityBindings != null)
                {
                    if (evt.isAdded)
                    {
                        var checkmarkAddedFeature = entityBindings.myGameObjectDescriptor.getFeature(SystemStrings.str_checkmarkAdded);
                        if (checkmarkAddedFeature != null)
                        {
                            checkmarkAddedFeature.doActions(evt.targetEntity);
                        }
                    }
                    else
                    {
                        var checkmarkRemovedFeature = entityBindings.myGameObjectDescriptor.getFeature(SystemStrings.str_checkmarkRemoved);
                        if (checkmarkRemovedFeature != null)
                        {
                            checkmarkRemovedFeature.doActions(evt.targetEntity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Undoes a queued request. It removes the checkmark and job record, takes the request out
        /// of each role queue, releases its busy interaction dots, refunds the cost and clears the
        /// accepted-for-work blackboard flag.
        /// </summary>
        public static void cancelWorkOnItem(ForwardingEntity entity,AddEntityToQueueEvent acceptedJob)
        {
            // Once any worker has reached the workplace, cancellation is refused completely and
            // even the checkmark stays. For example, if myWorkersAtWorkPlace is 1, the call does
            // nothing.
            if (acceptedJob != null && acceptedJob.myWorkersAtWorkPlace != 0) return;
            
            //remove checkmark
            removeCheckMark(entity, acceptedJob != null);
            
            //remove from queue
            if (acceptedJob != null)
            {
                // Tells the request itself it is cancelled before it is removed from the queues.
                acceptedJob.cancelWork();

                //remove from all dots
                for (var index = 0; index < acceptedJob.getActorRoles().Count; index++)
                {
                    
                    var role = acceptedJob.getActorRoles()[index];
                    // The same request object was added to the queue of each actor role, so it is
                    // removed from each one.
                    getQueue(role).remove(acceptedJob);
                    // Cleared per role so that dots collected for a previous role are not released
                    // twice.
                    myDotsResult.clear();

                    DotComponent dotComponent = entity.GetComponent<DotComponent>(DotComponent.index);

                    // Only actor index 0 of the role is used to pick the interaction dot whose
                    // matching dots are released.
                    dotComponent.CollectDotsByData(acceptedJob.getActorData(role,0).myInteractionDot,myDotsResult);

                    for (int i = 0; i < myDotsResult.size(); i++)
                    {
                        // Releases each matched dot by id so other jobs can reserve it again.
                        dotComponent.RemoveBusyDot(myDotsResult.get(i).myId);
                    }
                }
                
                //remove from jobs
                removeJobTarget(entity);

                
                
                //refund
                FeatureBase queueForWork = acceptedJob.myFeatureBase;
                // The cost is refunded even when the list is empty. The two events fire only when
                // there is at least one cost entry, and the resource event is placed at the
                // target's world position.
                if (queueForWork != null)
                {
                    queueForWork.refundCost();
                    if (queueForWork.getCost().Count > 0)
                    {
                        GameContext.eventRouter.fireEvent(new ResourcesAddedEvent(queueForWork.getCost(), entity.GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject().transform.position));    
                        GameContext.eventRouter.fireEvent(new RefundCostEvent(queueForWork.getCost()));
                    }
                }
            
                var blackboard = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index).myBlackboard;
                // Clears the flag that addCheckMark set, so the entity no longer reads as accepted
                // for work.
                blackboard.set(SystemStrings.str_acceptedForWork,null);
            }
        }

        /// <summary>
        /// Creates an empty queue for the role on first use. The result is therefore never null,
        /// and even read-only callers such as isThereWork create the queue.
        /// </summary>
        private static PriorityWorkQueue getQueue(Str role)
        {
            var queue = myWorkQueue.get(role);
            if (queue == null)
            {
                queue = new PriorityWorkQueue(new QueueEntryComparer());
                myWorkQueue.set(role,queue);
            }
            
            return queue;
        }

        /// <summary>
        /// Checks run in a fixed order: the entity must be alive, must not be under construction,
        /// and must pass the feature check. After that, an existing job short-circuits to success
        /// without queueing the request again.
        /// </summary>
        private static bool _tryAddToQueue(AddEntityToQueueEvent evt,out bool markChanged)
        {
            markChanged = false;
            
            if (!evt.myEntity.isAlive()) return false;
            if (EntityUtils.isUnderConstruction(evt.myEntity)) return false;
            
            EntityBindings entityBindings = evt.myEntity.GetComponent<EntityBindings>(EntityBindings.index);
            // Rejects the request when the entity's descriptor holds a different feature under
            // this feature's name, unless the descriptor also has a featuresMenu feature. Entities
            // without bindings skip this check.
            if (entityBindings != null && entityBindings.myGameObjectDescriptor.getFeature(evt.myFeatureBase.getName()) != evt.myFeatureBase && entityBindings.myGameObjectDescriptor.getFeature(SystemStrings.str_featuresMenu) == null) return false;
            
            // Duplicate request for an already-recorded entity: it returns true with markChanged
            // false, so the caller neither queues it nor runs the rejection fallback.
            if (mapJobs.get(evt.myEntity) != null) return true;

            List<Str> list = evt.getActorRoles();
            for (int i = 0; i < list.Count; i++)
            {
                // One shared request object goes into every role queue it needs, so staffing
                // progress is tracked on that single object.
                getQueue(list[i]).add(evt);
            }
            // Only actor-work requests get a checkmark, a cost charge and a job record; other
            // requests are only queued.
            if (evt.myIsActorWorkFeature) addCheckMark(evt.myFeatureBase, evt);
            
            markChanged = true;
            
            return true;
        }

        /// <summary>
        /// checkmark on top of object which can be worked on
        /// </summary>
        /// <param name="queueForWork"></param>
        /// <param name="evt"></param>
        private static void addCheckMark(FeatureBase queueForWork, AddEntityToQueueEvent evt)
        {
            ObjectTransform viewObject = evt.myEntity.GetComponent<ObjectTransform>(ObjectTransform.index);

            // Spends the feature cost when the request is queued. cancelWorkOnItem later refunds
            // the same getCost list.
            queueForWork.canDoActionsAndSpend();
            var resources = queueForWork.getCost();
            if (resources.Count > 0)
            {
                GameContext.eventRouter.fireEvent(new ResourcesRemovedEvent(resources, viewObject.GetBaseObject().transform.position));    
            }

            // The checkmark is stored before the job record, and the job record is what makes
            // later duplicate requests short-circuit in _tryAddToQueue.
            mapCheckMarks.set(evt.myEntity, EntityUtils.addCheckmark(evt.myEntity));
            addJobTarget(evt);
            
            var blackboard = evt.myEntity.GetComponent<BlackboardComponent>(BlackboardComponent.index).myBlackboard;
            blackboard.set(SystemStrings.str_acceptedForWork,SystemStrings.str_acceptedForWork);
            
            List<Str> list = evt.getActorRoles();
            for (int i = 0; i < list.Count; i++)
            {
                // One WorkerEvent per actor role announces that new work exists for that role.
                GameContext.eventRouter.fireEvent(new WorkerEvent(list[i]));
            }
            // The added flag is true and the cancel flag false, so checkmarkEventListenerHolder
            // runs the checkmarkAdded actions.
            GameContext.eventRouter.fireEvent(new CheckMarkEvent(evt.myEntity,true,false));
        }

        public static int getMarkersCount()
        {
            return mapCheckMarks.size();
        }
        
        public static bool isEntityMarked(ForwardingEntity entity)
        {
            return mapCheckMarks.get(entity) != null;
        }

        /// <summary>
        /// Clears worker sets, removal counters, locks, checkmarks, jobs and queues. Registered
        /// worker bases and the checkmark entities themselves are left untouched: the marks are
        /// forgotten here, not destroyed.
        /// </summary>
        public static void clearQueue()
        {
            myWorkersRemove.clear();
            myWorkersAtBase.clear();
            myWorkersOutOfBase.clear();
            myFreeWorkersAtBase.clear();
            myFreeWorkersOutOfBase.clear();
            myWorkersLockedCount.clear();
            
            mapCheckMarks.clear();
            mapJobs.clear();
            myWorkQueue.clear();
        }

        #endregion

        #region Work
        /// <summary>
        /// HashSet of free workers
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        private static HashSet<ForwardingEntity> getFreeWorkersAtBaseSet(Str role)
        {
            // Same get-or-create pattern as the three accessors below: a missing set is created
            // and stored, so callers never see null.
            HashSet<ForwardingEntity> myFreeWorkers = myFreeWorkersAtBase.get(role);
            if (myFreeWorkers == null)
            {
                myFreeWorkers = new HashSet<ForwardingEntity>();
                myFreeWorkersAtBase.set(role, myFreeWorkers);
            }

            return myFreeWorkers;
        }
        
        private static HashSet<ForwardingEntity> getFreeWorkersOutOfBaseSet(Str role)
        {
            HashSet<ForwardingEntity> myFreeWorkers = myFreeWorkersOutOfBase.get(role);
            if (myFreeWorkers == null)
            {
                myFreeWorkers = new HashSet<ForwardingEntity>();
                myFreeWorkersOutOfBase.set(role, myFreeWorkers);
            }

            return myFreeWorkers;
        }
        
        public static HashSet<ForwardingEntity> getWorkersAtBaseSet(Str role)
        {
            HashSet<ForwardingEntity> myWorkers = myWorkersAtBase.get(role);
            if (myWorkers == null)
            {
                myWorkers = new HashSet<ForwardingEntity>();
                myWorkersAtBase.set(role, myWorkers);
            }

            return myWorkers;
        }
        
        public static HashSet<ForwardingEntity> getWorkersOutOfBaseSet(Str role)
        {
            HashSet<ForwardingEntity> myWorkers = myWorkersOutOfBase.get(role);
            if (myWorkers == null)
            {
                myWorkers = new HashSet<ForwardingEntity>();
                myWorkersOutOfBase.set(role, myWorkers);
            }

            return myWorkers;
        }

        /// <summary>
        /// Removes the worker from all four role sets. HashSet.Remove does nothing for an absent
        /// worker, so it is safe to call whatever state the worker is in.
        /// </summary>
        public static void unRegisterWorker(Str role,ForwardingEntity worker)
        {
            
            getWorkersOutOfBaseSet(role).Remove(worker);
            getFreeWorkersAtBaseSet(role).Remove(worker);
            getFreeWorkersOutOfBaseSet(role).Remove(worker);
            getWorkersAtBaseSet(role).Remove(worker);
        }

        /// <summary>
        /// A worker that is out of base may always take work. A worker at base may take work only
        /// while no free worker is out of base, so idle workers already in the field are used
        /// first.
        /// </summary>
        public static bool canGetWork(Str role,ForwardingEntity worker)
        {
            if (getWorkersOutOfBaseSet(role).Contains(worker))
            {
                return true;
            }

            return getFreeWorkersOutOfBaseSet(role).Count == 0;
        }

        /// <summary>
        /// Creates up to count workers for the role and stops at the first failed creation. Each
        /// worker starts hidden, is placed on the dot of the role's first worker base, and is then
        /// parked and given the idle behaviour tree.
        /// </summary>
        public static void registerWorkersAmount(Str role, int count)
        {
            for (int i = 0; i < count; i++)
            {
                var worker = GameContext.gameObjectDescriptorManager.createAndBindEntity(role,false);
                if (worker != null)
                {
                    ObjectTransform viewObject = worker.GetComponent<ObjectTransform>(ObjectTransform.index);
                    // The worker stays hidden if no base is registered or the base hides workers
                    // at base.
                    viewObject.GetBaseObject().setActive(false);
                    
                    //place to base
                    List<WorkerBaseFeature> list = getWorkerBases(role);
                    if (list != null && list.Count > 0)
                    {
                        //park at first entity in the list
                        WorkerBaseFeature workerBaseFeature = list[0];

                        // Always uses the first registered base. Its dot name is wrapped with
                        // Str.create for the lookup.
                        UnitsManager.placeEntityAtDot(worker, Str.create(workerBaseFeature.myDot) , workerBaseFeature.myWorkerBaseEntity,false);
                        viewObject.ApplyTransform();
                        
                        //invisible at base
                        if (!workerBaseFeature.myInvisibleAtBase)
                        {
                            viewObject.GetBaseObject().setActive(true);    
                        }
                        
                        
                        Dot d = DotComponent.FindDotOnEntity(workerBaseFeature.myWorkerBaseEntity, Str.create(workerBaseFeature.myDot));
                        if (d != null)
                        {
                            MeshAnimator animator = worker.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index).Animator();
                            // The dot's angle is converted from degrees to radians and mapped to
                            // the nearest camera index, so the parked worker faces the way the dot
                            // does.
                            animator.setCameraIndex(OrientationComponent.ToIndex((d.myAngle) * Mathf.Deg2Rad,animator.getCamerasCount()));
                        }
                    
                    }
                    
                    // Binding has to happen before parkWorkerAtBase, which reads EntityBindings to
                    // find the role.
                    GameContext.gameObjectDescriptorManager.bindEntity(worker,null,true);
                    
                    // Parking adds the worker to the at-base and free sets, or destroys it at once
                    // if a removal is pending for its role.
                    parkWorkerAtBase(worker);
                    var bt = worker.GetComponent<BrainComponent>(BrainComponent.index);
                                            
                    bt.myBrain.setRootTask(AIEngine.getBTree(SystemStrings.str_idle));
                    
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Saves the parked pose (camera index, position and animation sequence) on the blackboard
        /// so later parks can restore it.
        /// </summary>
        public static void storeInitialCameraAndPosition(BlackboardComponent blackboardComponent,int cameraIndex,UnityEngine.Vector3 position,int sequenceIndex)
        {
            blackboardComponent.myBlackboard.set(SystemStrings.str_workerParkedCamera,cameraIndex);
            blackboardComponent.myBlackboard.set(SystemStrings.str_workerParkedPosition,position);
            blackboardComponent.myBlackboard.set(SystemStrings.str_workerParkedSequence,sequenceIndex);
        }
        
        /// <summary>
        /// Returns a worker to its base. It restores or records the parked pose, applies
        /// returned-to-base rewards for a finished bag job, clears the work state, and then either
        /// destroys the worker for a pending removal or marks it as present and free.
        /// </summary>
        public static void parkWorkerAtBase(ForwardingEntity worker)
        {
            WorkerState component = worker.GetComponent<WorkerState>(WorkerState.index);
            BlackboardComponent blackboardComponent = worker.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            
            // decWorker checks this flag, so only a parked worker is moved to the out-of-base set
            // when it leaves.
            blackboardComponent.myBlackboard.set(SystemStrings.str_worker_parked,true);

            ObjectTransform viewObject = worker.GetComponent<ObjectTransform>(ObjectTransform.index);
            
            OrientationComponent orientation = worker.GetComponent<OrientationComponent>(OrientationComponent.index);
            EntityBindings entityBindings = worker.GetComponent<EntityBindings>(EntityBindings.index);
            // Without bindings the role is unknown, so the method stops before any set is updated.
            if (entityBindings == null) return;
            
            Str workerRole = entityBindings.myGameObjectDescriptor.getRole();
            MeshAnimator animator = worker.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index).Animator();
            
            // The first park records the current pose, and every later park restores it. A worker
            // first parked facing camera 3 at some position will face camera 3 at that position
            // again on each return.
            if (blackboardComponent.myBlackboard.containsKey(SystemStrings.str_workerParkedCamera))
            {
                //set 
                orientation.SetOrientationFromIndex((int)blackboardComponent.myBlackboard.get(SystemStrings.str_workerParkedCamera),animator.getCamerasCount());

                Vector3 parkedPosition = (Vector3)blackboardComponent.myBlackboard.get(SystemStrings.str_workerParkedPosition);
                viewObject.x = parkedPosition.x;
                viewObject.y = parkedPosition.y;
                viewObject.z = parkedPosition.z;
                
                animator.setSequence((int)blackboardComponent.myBlackboard.get(SystemStrings.str_workerParkedSequence));
            }
            else
            {
                //store
                storeInitialCameraAndPosition(blackboardComponent, orientation.GetIndex(animator.getCamerasCount()),viewObject.GetPosition3D(),animator.getCurrentSequenceIndex());
            }
            
            
            if (component != null)
            {
                AddEntityToQueueEvent workRequest = component.myWorkRequest;
                // Rewards apply only when the request was not cancelled and this role's result is
                // bagResult.
                if (workRequest != null && component.myIsCancelled == false && workRequest.getActorData(workerRole).myResult == SystemStrings.str_bagResult)
                {
                    FeatureBase actions = blackboardComponent.myBlackboard.get(SystemStrings.str_returnedToBase) as FeatureBase;
                    if (actions != null)
                    {
                        // Runs the stored returned-to-base actions on the worker. Their variable
                        // changes are then announced as resources added at the worker base's
                        // position.
                        actions.doActions(worker);
                        
                        ChangeVariablesAction changeVariablesAction = 
                            actions.getActionByType(SystemStrings.str_changeVariables) as ChangeVariablesAction;

                        if (changeVariablesAction != null)
                        {
                            List<CalcVarBase> listVariables = changeVariablesAction.myVariables;
                            if (listVariables.Count > 0)
                            {
                                GameContext.eventRouter.fireEvent(new ResourcesAddedEvent(listVariables,
                                    component.myWorkerBaseFeature.myWorkerBaseEntity.GetComponent<ObjectTransform>(ObjectTransform.index).GetPosition3D()));
                            }
                        }                   
                        // Removed after use so the same rewards cannot be applied again on the
                        // next park.
                        blackboardComponent.myBlackboard.remove(SystemStrings.str_returnedToBase);    
                    }
                }
            
                // Clears the finished request from the worker's state, whatever the job's result
                // was.
                component.ClearWorkState();   
            }
            
            EntityBindings entityBindings1 = worker.GetComponent<EntityBindings>(EntityBindings.index);
            Str role = entityBindings1.myGameObjectDescriptor.getRole();
            // Pending removals are consumed one per parked worker. With a counter of 2, this
            // worker is destroyed and the counter becomes 1.
            int remove = getWorkersToRemove(role);
            if (remove > 0)
            {
                //убираем воркера
                removeWorker(worker);
                setWorkersToRemove(role,remove-1);
            }
            else
            {
                // Adds the worker to the at-base set and marks it free, which also fires the
                // at-base count event.
                incWorker(entityBindings1.myGameObjectDescriptor.getRole(), worker);

                WorkerBaseFeature workerBaseFeature = entityBindings1.myGameObjectDescriptor.getFeature(SystemStrings.str_workerBase) as WorkerBaseFeature;
                // The animator is switched off unless the base is self-based and keeps workers
                // visible at base.
                if (workerBaseFeature == null || !workerBaseFeature.mySelfBased || workerBaseFeature.myInvisibleAtBase)
                {
                    animator.setActive(false);
                }
                
                GameContext.eventRouter.fireEvent(new WorkerParkedEvent(role));
            }
        }

        /// <summary>
        /// The worker is placed in the free set that matches where it currently is, so it must
        /// already be in the right at-base or out-of-base set.
        /// </summary>
        public static void freeWorker(Str role,ForwardingEntity worker)
        {
            if (getWorkersOutOfBaseSet(role).Contains(worker))
            {
                getFreeWorkersOutOfBaseSet(role).Add(worker);
            }
            else
            {
                getFreeWorkersAtBaseSet(role).Add(worker);
            }
            
            GameContext.eventRouter.fireEvent(new WorkerFreeEvent(role,worker));
        }
        
        /// <summary>
        /// Removes the worker from both free sets. Its at-base or out-of-base membership is not
        /// changed.
        /// </summary>
        public static void busyWorker(Str role,ForwardingEntity worker)
        {
            getFreeWorkersAtBaseSet(role).Remove(worker);
            getFreeWorkersOutOfBaseSet(role).Remove(worker);
            
            GameContext.eventRouter.fireEvent(new WorkerBusyEvent(role));
        }
        
        public static void lockWorkers(Str role,int count = 1)
        {
            // Adds count to the role's lock counter; unlockWorkers subtracts the same way.
            myWorkersLockedCount.set(role,myWorkersLockedCount.get(role) + count);
        }
        
        public static void unlockWorkers(Str role,int count = 1)
        {
            myWorkersLockedCount.set(role,myWorkersLockedCount.get(role) - count);
        }

        public static int getFreeWorkersCount(Str role)
        {
            return getFreeWorkersAtBaseSet(role).Count + getFreeWorkersOutOfBaseSet(role).Count;
        }

        /// <summary>
        /// Prefers a free worker that is out of base. HashSet order is unspecified, so which free
        /// worker is returned is arbitrary.
        /// </summary>
        public static ForwardingEntity getFreeWorker(Str role)
        {
            foreach (ForwardingEntity worker in getFreeWorkersOutOfBaseSet(role))
            {
                return worker;
            }

            foreach (ForwardingEntity worker in getFreeWorkersAtBaseSet(role))
            {
                return worker;
            }

            return null;
        }

        public static int getTotalWorkersCount(Str role)
        {
            return getWorkersAtBaseCount(role) + getWorkersOutOfBaseCount(role);
        }
        
        /// <summary>
        /// Moves the worker into the at-base set and frees it. Because the move happens first,
        /// freeWorker puts it in the free-at-base set.
        /// </summary>
        public static void incWorker(Str workerRole,ForwardingEntity worker)
        {
            getWorkersAtBaseSet(workerRole).Add(worker);
            getWorkersOutOfBaseSet(workerRole).Remove(worker);
            
            freeWorker(workerRole, worker);

            GameContext.eventRouter.fireEvent(new WorkersAmountAtBaseChangedEvent(workerRole,getWorkersAtBaseCount(workerRole)));
        }

        /// <summary>
        /// Only a worker carrying the parked flag moves from the at-base set to the out-of-base
        /// set. The count event fires either way.
        /// </summary>
        public static void decWorker(Str workerRole,ForwardingEntity worker)
        {
            var blackboard = worker.GetComponent<BlackboardComponent>(BlackboardComponent.index).myBlackboard;
            if (blackboard.containsKey(SystemStrings.str_worker_parked))
            {
                getWorkersAtBaseSet(workerRole).Remove(worker);
                getWorkersOutOfBaseSet(workerRole).Add(worker);

                blackboard.remove(SystemStrings.str_worker_parked);
            }
            GameContext.eventRouter.fireEvent(new WorkersAmountAtBaseChangedEvent(workerRole,getWorkersAtBaseCount(workerRole)));
        }

        public static int getWorkersAtBaseCount(Str role)
        {
            return getWorkersAtBaseSet(role).Count;
        }
        
        public static int getWorkersOutOfBaseCount(Str role)
        {
            return getWorkersOutOfBaseSet(role).Count;
        }
        
        public static int getWorkersLockedCount(Str role)
        {
            return myWorkersLockedCount.get(role);
        }

        /// <summary>
        /// Number of workers of this role still to be destroyed when they next park.
        /// </summary>
        public static int getWorkersToRemove(Str role)
        {
            return myWorkersRemove.get(role);
        }
        
        public static void setWorkersToRemove(Str role,int counter)
        {
            myWorkersRemove.set(role,counter);
        }

        //removes allocated worker(s) or marks the worker to be removed
        public static void unRegisterWorkersAmount(Str role, int count)
        {
            
            //убираем free
     
            HashSet<ForwardingEntity> myFreeWorkers = getWorkersAtBaseSet(role);
            // Each pass destroys one worker at base if there is one, busy or not; otherwise it
            // adds one pending removal. For example, with count 3 and one worker at base, one
            // worker is destroyed and the pending counter rises by 2.
            for (int i = 0; i < count; i++)
            if (myFreeWorkers.Count > 0)
            {
                //free worker found
                foreach (ForwardingEntity worker in myFreeWorkers)
                {
                    // Break right after Remove ends the foreach before the changed HashSet is
                    // enumerated again, which would otherwise throw.
                    myFreeWorkers.Remove(worker);
                    removeWorker(worker);
                    break;
                }
            }
            else
            {
                //помечаем для удаления
                myWorkersRemove.set(role,myWorkersRemove.get(role)+1);
            }
        }
        
        
        public static void removeWorker(ForwardingEntity entity)
        {
            // Dead entities are skipped so an entity is never destroyed twice.
            if (entity.isAlive())
            {
                GameContext.entityEngine.destroyEntity(entity);
            }
            
        }
        
        public static bool isThereWork(Str role)
        {
            return getQueue(role).count() > 0;
        }
     
        /// <summary>
        /// Tries to accept work for the worker
        /// </summary>
        /// <param name="role">worker's role e.g. "dwarf"</param>
        /// <param name="worker">worker</param>
        /// <returns></returns>
        public static bool acceptWork(Str role, ForwardingEntity worker)
        {
            // Only the request at the head of the queue is tried. If it cannot be staffed, the
            // call returns false without looking at lower-priority requests.
            PriorityWorkQueue queue = getQueue(role);
            if (queue == null || queue.count() == 0) return false;
            
            List<WorkerBaseFeature> list = myWorkerAcceptors.get(role);
            if (list != null && list.Count > 0)
            {
                QueueHandle jobEntry = queue.iterator();
                AddEntityToQueueEvent evt = (AddEntityToQueueEvent)jobEntry.current();
                // Without a registered worker base for the role, no work is accepted.
                return acceptActorWork(role, worker, queue, list, jobEntry, evt);
            }

            return false;
        }

        
        private static bool acceptActorWork(Str role, ForwardingEntity worker, PriorityWorkQueue queue, List<WorkerBaseFeature> list, QueueHandle min, AddEntityToQueueEvent evt)
        {
            // Refuses when the remaining slots exceed the free workers. With 3 required, 1
            // assigned and 1 free, 2 > 1, so the request waits instead of partly staffing.
            if (evt.getRequiredWorkersCount(role) - evt.getAssignedWorkersCount(role) > getFreeWorkersCount(role))
            {
                return false;
            }

            // Always the first registered base, whichever base the worker came from.
            WorkerBaseFeature workerBaseFeature = list[0];

            Entity intent = evt.myEntity;
            List<Node<SpotNode>> pathForWorker = WorkerBaseFeature.findPath(worker, intent, evt.getActorData(role).myInteractionDot, true);
            
            // An unreachable target leaves the worker unassigned and the request still queued.
            if (pathForWorker == null)
            {
                return false;
            }
            
            // The request leaves this role's queue only when it is fully staffed. A request
            // needing 2 stays queued after the first worker joins and is removed after the second.
            evt.addWorker(role, worker);
            if (evt.getAssignedWorkersCount(role) == evt.getRequiredWorkersCount(role))
            {
                queue.remove(min);
            }
            workerBaseFeature.processWorkRequest(evt, pathForWorker, worker);

            // The worker is marked busy first, then moved out of base, so the at-base count event
            // reflects its departure.
            busyWorker(role,worker);
            decWorker(role, worker);
            
            return true;
        }

        /// <summary>
        /// Rejects work. Work is removed from the queue
        /// </summary>
        /// <param name="role"></param>
        /// <param name="work"></param>
        public static void rejectWork(Str role, AddEntityToQueueEvent work)
        {
            // Removes the request from this role's queue only. Checkmark, job record and spent
            // cost are left as they are.
            PriorityWorkQueue queue = getQueue(role);
            queue.remove(work);
        }

        public static List<WorkerBaseFeature> getWorkerBases(Str role)
        {
            return myWorkerAcceptors.get(role);
        }
        

        /// <summary>
        /// Appends without checking for duplicates, so the same base can appear twice.
        /// acceptActorWork uses only the first entry in the list.
        /// </summary>
        public static void registerWorkerRole(Str role,WorkerBaseFeature workerBaseFeature)
        {
            List<WorkerBaseFeature> list = myWorkerAcceptors.get(role);
            if (list == null)
            {
                list = new List<WorkerBaseFeature>();
                myWorkerAcceptors.set(role,list);
            }
            list.Add(workerBaseFeature);
        }
        
        public static void unRegisterWorkerRole(Str role,  WorkerBaseFeature workerBaseFeature)
        {
            List<WorkerBaseFeature> list = myWorkerAcceptors.get(role);
            if (list != null)
            {
                // List.Remove deletes only the first matching entry.
                list.Remove(workerBaseFeature);
            }
        }
        #endregion

        #region Necessary

        

        public static AddEntityToQueueEvent getJob(ForwardingEntity entity)
        {
            return mapJobs.get(entity);
        }

        private static void addJobTarget(AddEntityToQueueEvent evt)
        {
            mapJobs.set(evt.myEntity,evt);
        }
        
        private static void removeJobTarget(ForwardingEntity entity)
        {
            mapJobs.remove(entity);
        }

        /// <summary>
        /// Drops the job record whether or not a checkmark exists. The checkmark is destroyed and
        /// the event fired only when one was stored.
        /// </summary>
        public static void removeCheckMark(ForwardingEntity entity,bool workCancel = false)
        {
            removeJobTarget(entity);
            var checkmark = mapCheckMarks.get(entity);
            if (checkmark != null)
            {
                mapCheckMarks.remove(entity);
                EntityUtils.destroyCheckmark(entity,checkmark);
                GameContext.eventRouter.fireEvent(new CheckMarkEvent(entity,false,workCancel));
            }
        }
        

        private class QueueEntryComparer : IComparer
        {
            /// <summary>
            /// Orders queue entries by AddEntityToQueueEvent.CompareTo. Any other object type makes
            /// the cast throw InvalidCastException.
            /// </summary>
            public int Compare(object x1, object y1)
            {
                AddEntityToQueueEvent obj1 = (AddEntityToQueueEvent)x1;
                AddEntityToQueueEvent obj2 = (AddEntityToQueueEvent)y1;
                return obj1.CompareTo(obj2);
            }
        }
        
        #endregion
    }

    /// <summary>
    /// Fired by freeWorker with the role and the worker that became free.
    /// </summary>
    public class WorkerFreeEvent : AbstractEvent
    {
        public readonly Str ROLE;
        public readonly ForwardingEntity myWorker;

        public WorkerFreeEvent(Str role, ForwardingEntity worker)
        {
            ROLE = role;
            this.myWorker = worker;
        }
    }
    
    /// <summary>
    /// Fired by busyWorker and carries only the role.
    /// </summary>
    public class WorkerBusyEvent : AbstractEvent
    {
        public Str ROLE;

        public WorkerBusyEvent(Str role)
        {
            this.ROLE = role;
        }
    }
    
    /// <summary>
    /// Fired by incWorker and decWorker with the at-base count after the change.
    /// </summary>
    public class WorkersAmountAtBaseChangedEvent : AbstractEvent
    {
        public Str ROLE;
        public int AMOUNT;

        public WorkersAmountAtBaseChangedEvent(Str role,int amount)
        {
            this.ROLE = role;
            this.AMOUNT = amount;
        }
    }
    
    /// <summary>
    /// Fired when a cancelled request refunds a non-empty cost list.
    /// </summary>
    public class RefundCostEvent : AbstractEvent
    {
        public readonly List<CalcVarBase> RESOURCES;
        public RefundCostEvent(List<CalcVarBase> resources)
        {
            this.RESOURCES = resources;
        }
    }
    
    /// <summary>
    /// Fired for refunds and returned-to-base rewards, with the world position where the resources
    /// appear.
    /// </summary>
    public class ResourcesAddedEvent : AbstractEvent
    {
        public List<CalcVarBase> RESOURCES;
        public UnityEngine.Vector3 POSITION;

        public ResourcesAddedEvent(List<CalcVarBase> resources,UnityEngine.Vector3 position)
        {
            this.RESOURCES = resources;
            this.POSITION = position;
        }
    }
    
    /// <summary>
    /// Fired when a queued request spends a non-empty cost, positioned at the target.
    /// </summary>
    public class ResourcesRemovedEvent : AbstractEvent
    {
        public List<CalcVarBase> RESOURCES;
        public UnityEngine.Vector3 POSITION;

        public ResourcesRemovedEvent(List<CalcVarBase> resources,UnityEngine.Vector3 position)
        {
            this.RESOURCES = resources;
            this.POSITION = position;
        }
    }
    
    /// <summary>
    /// Carries the worker and the target it reached.
    /// </summary>
    public class WorkerArrivedEvent : AbstractEvent
    {
        public readonly ForwardingEntity myTarget;
        public readonly ForwardingEntity myWorker;

        public WorkerArrivedEvent(ForwardingEntity worker, ForwardingEntity target)
        {
            myTarget = target;
            myWorker = worker;
        }
    }

    /// <summary>
    /// Wraps the request whose actions could not be carried out.
    /// </summary>
    public class CantDoActionsEvent : AbstractEvent
    {
        public AddEntityToQueueEvent myAddEntityToQueueEvent;

        public CantDoActionsEvent(AddEntityToQueueEvent addEvent)
        {
            myAddEntityToQueueEvent = addEvent;
        }
    }
    
    /// <summary>
    /// Carries the moving worker, its actor role and the target it is heading to.
    /// </summary>
    public class WorkerRunningToEntity : AbstractEvent
    {
        public Str myActorRole;
        public Entity myTarget;
        public Entity myWorker;

        public WorkerRunningToEntity(Entity actor, Str actorRole, Entity target)
        {
            myWorker = actor;
            myActorRole = actorRole;
            myTarget = target;
        }
    }

    /// <summary>
    /// Pairs a worker entity with a worker base feature.
    /// </summary>
    public class WorkerBaseFeatureEvent : AbstractEvent
    {
        public readonly WorkerBaseFeature myWorkerBaseFeature;
        public readonly ForwardingEntity myWorker;

        public WorkerBaseFeatureEvent(ForwardingEntity workerEntity,WorkerBaseFeature workerBaseFeature)
        {
            myWorker = workerEntity;
            myWorkerBaseFeature = workerBaseFeature;
        }
    }


}
