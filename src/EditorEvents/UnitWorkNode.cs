/*
 * Behavior-tree node that runs a worker's job on a target entity; it is called repeatedly and
 * returns Running until the job ends. For requests from an actor work feature, it coordinates
 * every worker assigned to the target. Each worker is counted in as it arrives, and the arrival
 * that completes the team starts the work. Progress is tracked as a fraction on the target's
 * blackboard, and when time runs out each worker's animation is stopped and the last arrival
 * completes the job. For other requests, the worker waits at the target until cancelled. Progress
 * bars come from a pool and are tracked in a static set that is emptied when a level completes or
 * unloads.
 */
using System;
using System.Collections.Generic;
using Audio;
using Collections;
using Editor;
using ni.ai.b3;
using ni.animation.mesh;
using ni.game;
using ni.game.logic;
using ni.game.logic.workqueue;
using ni.utils;
using Tweening;
using UnityEngine;
using ni.utils.math;
using ni.utils.str;
using ni.game.based;
using ni.game.logic.features;
using ni.game.spots;
using ni.ui;
using ni.game.logic.actions;

namespace EditorEvents {
    public class UnitWorkNode:Node {
        /// <summary>
        /// Reused buffer for dots collected at completion; it is cleared before each role's
        /// collection, so its contents never outlive one pass of the loop.
        /// </summary>
        private readonly ActionList<Dot> myDotsResult = new ActionList<Dot>(8);

        /// <summary>
        /// Blackboard keys: the worker's animation FPS before scaling, the target's progress bar,
        /// and the time of the target's last progress checkpoint.
        /// </summary>
        private static readonly Str str_originalWorkFPS = Str.create("originalWorkFPS");
        private static readonly Str str_workProgressBar = Str.create("workProgressBar");
        private static readonly Str str_lastTimeSnapshot = Str.create("lastTimeSnapshot");

        public UnitWorkNode() : base("UnitWorkNode") {
        }

        /// <summary>
        /// One tick of a multi-worker job. The worker's node slot myInt is 0 until this worker has
        /// been set up and then holds its arrival order, counted from 1. The worker's
        /// workingProcess entry drives the end of the job: it is absent while working, becomes
        /// stopping once time is up, and becomes stopped after the animation has halted.
        /// </summary>
        private NodeResult doWorkQueueJob(ForwardingEntity worker, Blackboard blackboard, NodeResult result = NodeResult.Running) {
            Blackboard.StackEntry currentNode = blackboard.getCurrentNode();
            BlackboardComponent workerBlackboardComponent = worker.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            WorkerState workerState = worker.GetComponent<WorkerState>(WorkerState.index);

            AddEntityToQueueEvent workRequest = workerState.myWorkRequest;
            ForwardingEntity itemWorkOn = workRequest.myEntity;

            // A target that is no longer alive ends the node with Success instead of continuing.
            if (!itemWorkOn.isAlive()) {
                Debug.LogError("itemWorkOn not alive");
                return NodeResult.Success;
            }

            ActorWorkFeature workRequestWorkFeature = workRequest.myActorWorkFeature;
            List<Str> workRequestActorRoles = workRequestWorkFeature.getActorRoles();

            BlackboardComponent workRequestBlackboardComponent = itemWorkOn.GetComponent<BlackboardComponent>(BlackboardComponent.index);

            MeshAnimationComponent personMeshAnimationComponent = worker.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
            MeshAnimator personMeshAnimator = personMeshAnimationComponent.Animator();

            EntityBindings personBindings = worker.GetComponent<EntityBindings>(EntityBindings.index);
            Str personRole = personBindings.myGameObjectDescriptor.getRole();

            EntityBindings workRequestBindings = itemWorkOn.GetComponent<EntityBindings>(EntityBindings.index);
            // The target's role is recorded on the worker as the last item it worked on.
            workerBlackboardComponent.myBlackboard.set(SystemStrings.str_lastWorkedItem, workRequestBindings.myGameObjectDescriptor.getRole());

            // The feature's work time is in milliseconds, so 2500 becomes 2.5 seconds.
            float workTime = workRequestWorkFeature.getWorkTime() / 1000f;

            // With no configured time, the length of the first actor data's sequence plus its "In"
            // sequence, minus 0.05 s, is used; 1.2 s and 0.3 s give 1.45 s.
            if (workTime == 0) {
                workTime = personMeshAnimator.getSequenceDuration(workRequestWorkFeature.getActorData(personRole, 0).myActorSequence) +
                           personMeshAnimator.getSequenceDuration(Str.create(workRequestWorkFeature.getActorData(personRole, 0).myActorSequence + "In")) - 0.05f;
            }

            // Both coefficients stretch the time: 2.5 s with a work-time coefficient of 1.2 and a
            // job speed coefficient of 1.5 gives 4.5 s.
            float totalTime = workTime * GameContext.getApp().getWorkTimeCoeff(itemWorkOn) * workerState.myJobSpeedCoeff();

            // Setup runs once per worker, on the first tick where its slot is still 0.
            if (currentNode.myInt == 0) {
                // The target's blackboard keeps a counter for each role, so several workers of the
                // same role take successive ActorData entries: the first gets index 0, the second
                // index 1.
                if (workRequestBlackboardComponent.myBlackboard.get(personRole) == null) {
                    workRequestBlackboardComponent.myBlackboard.set(personRole, 0);
                }

                ActorData actorData = workRequestWorkFeature.getActorData(personRole,
                    (int) workRequestBlackboardComponent.myBlackboard.get(personRole));
                workRequestBlackboardComponent.myBlackboard.set(personRole,
                    (int) workRequestBlackboardComponent.myBlackboard.get(personRole) + 1);

                // Только теперь отправляем работать и эвенты о том что началась работа
                currentNode.myInt = ++workRequest.myWorkersAtWorkPlace;

                // The slot now holds this worker's arrival order from the shared counter. The
                // first arrival removes the target's check mark and marks the target as under
                // construction.
                if (currentNode.myInt == 1) {
                    // начали работать, 
                    UnitWorkQueue.removeCheckMark(itemWorkOn, false);
                    EntityUtils.setUnderConstruction(itemWorkOn, true);
                }

                // Only the arrival that completes the team starts the job. It stamps the start
                // time, sets progress to zero, runs the before-work actions for every assigned
                // worker and for the target, and may show a progress bar.
                if (currentNode.myInt == workRequest.getTotalActorsAmount()) {
                    // начали работать, 
                    workRequestBlackboardComponent.myBlackboard.set(str_lastTimeSnapshot, GameTime.GetRealtimeSinceStartup(true));
                    workRequestBlackboardComponent.myBlackboard.set(SystemStrings.str_workPercentage, 0f);

                    GameContext.eventRouter.fireEvent<BeforeWorkOnItemEvent>(new BeforeWorkOnItemEvent(itemWorkOn));

                    for (int k = 0; k < workRequestActorRoles.Count; k++) {
                        List<ForwardingEntity> workers = workRequest.getWorkers(workRequestActorRoles[k]);
                        
                        if (workers != null) {
                            for (int mm = 0; mm < workers.Count; mm++) {
                                workRequestWorkFeature.doActionsBeforeWorkWorker(workers[mm], workRequestActorRoles[k]);
                            }
                        }
                    }

                    // The target's object is unbound from its entity unless the feature blocks
                    // this.
                    if (!workRequestWorkFeature.isUnbindBlocked()) {
                        workRequestBindings.myGameObjectDescriptor.unbind(itemWorkOn);
                    }

                    workRequestWorkFeature.doActionsBeforeWorkTarget(itemWorkOn, null);

                    // No bar is shown for zero-length work. The bar goes over the target or over
                    // this worker, but in both cases it is stored on the target's blackboard.
                    if (totalTime > 0 && workRequestWorkFeature.isProgressBarVisible()) {
                        if (workRequestWorkFeature.isProgressBarOverTarget()) {                            
                            // shows progressbar over target
                            addProgressBar(itemWorkOn, workRequestBlackboardComponent, workRequestWorkFeature.getProgressBarResourceName(), false);
                        }
                        else {
                            // shows progressbar over actor
                            addProgressBar(worker, workRequestBlackboardComponent, workRequestWorkFeature.getProgressBarResourceName());
                        }
                    }

                    GameContext.eventRouter.fireEvent<StartWorkOnItemEvent>(new StartWorkOnItemEvent(itemWorkOn, worker));
                }

                // Every worker starts its own sequence and records the work and finish sequence
                // names, which the stop logic below compares against.
                personMeshAnimator.setSequence(actorData.myActorSequence, SequenceSwitchType.Normal);
                workerBlackboardComponent.myBlackboard.set(SystemStrings.str_actorSequenceOnWork, actorData.myActorSequence);
                workerBlackboardComponent.myBlackboard.set(SystemStrings.str_actorSequenceOnFinish, actorData.myActorSequenceOnFinish);

                float currentSequenceFPS = personMeshAnimator.getCurrentSequenceFPS();
                // Animation slows by the same job speed coefficient that lengthened the work, so
                // 30 FPS with a coefficient of 1.5 becomes 20; the int cast truncates.
                personMeshAnimator.setCurrentSequenceFPS((int) (currentSequenceFPS / workerState.myJobSpeedCoeff()));
                
                // Clearing workingProcess puts this worker in the working state, and the unscaled
                // FPS is saved so it can be restored when work stops.
                workerBlackboardComponent.myBlackboard.remove(SystemStrings.str_workingProcess);
                workerBlackboardComponent.myBlackboard.set(str_originalWorkFPS, currentSequenceFPS);

                EntityUtils.processRotation(worker, itemWorkOn,
                    actorData.myOrientationCamera,
                    actorData.myRotateTargetToActor,
                    actorData.myRotateActorToTargetDot,
                    actorData.myRotateTargetToActorDot);

                // The finish sequence, and whether the result is a bag, are passed to later nodes
                // through the tree's blackboard.
                blackboard.setStringVar(SystemStrings.str_actorSequenceOnFinish, actorData.myActorSequenceOnFinish.String);
                blackboard.setBoolVar(SystemStrings.str_actorBagOnFinish, actorData.myResult == SystemStrings.str_bagResult);
                
                // Sound during the action loops with a count of 0 and is stopped when time runs
                // out; otherwise it plays mySoundCount times.
                if (!string.IsNullOrEmpty(workRequestWorkFeature.soundPath)) {
                    if (workRequestWorkFeature.mySoundDuringAction) {
                        PlaySoundAction.processAudioSource(worker, workRequestWorkFeature.soundPath, 0, workRequestWorkFeature.mySoundDelayBetweenSounds, workRequestWorkFeature.mySoundLabel, -1);
                    }
                    else {
                        PlaySoundAction.processAudioSource(worker, workRequestWorkFeature.soundPath, workRequestWorkFeature.mySoundCount, workRequestWorkFeature.mySoundDelayBetweenSounds, workRequestWorkFeature.mySoundLabel, -1);
                    }
                }
            }

            // Every worker waits here until all expected workers have arrived.
            if (workRequest.myWorkersAtWorkPlace != workRequestWorkFeature.getTotalActorsCount()) {
                return NodeResult.Running;
            }

            Str str = (Str) workerBlackboardComponent.myBlackboard.get(SystemStrings.str_workingProcess);

            // In the stopping state, the Stop callback further down normally moves the worker to
            // stopped. If the animator is already outside the work sequence, this branch logs it,
            // restores the saved FPS, clears the role counter and sets stopped itself.
            if (str == SystemStrings.str_stopping) {
                if (personMeshAnimator.getCurrentSequenceName(true) != workerBlackboardComponent.myBlackboard.get(SystemStrings.str_actorSequenceOnWork)) {
                    GameContext.getLogger(null)?.log("worker" + personMeshAnimator.getName() + " was working in sequence " + personMeshAnimator.getCurrentSequenceName(true) + " expected sequence: " + workerBlackboardComponent.myBlackboard.get(SystemStrings.str_actorSequenceOnWork));
                    if (workerBlackboardComponent.myBlackboard.containsKey(str_originalWorkFPS)) {
                        workRequestBlackboardComponent.myBlackboard.set(personRole, null);
                        personMeshAnimator.setCurrentSequenceFPS(TypeConvert.asInt(workerBlackboardComponent.myBlackboard.get(str_originalWorkFPS)));
                        workerBlackboardComponent.myBlackboard.remove(str_originalWorkFPS);
                    }

                    workerBlackboardComponent.myBlackboard.set(SystemStrings.str_workingProcess, SystemStrings.str_stopped);
                }

                return NodeResult.Running;
            }

            if (str == SystemStrings.str_stopped) {
                // Only the last arrival, whose slot equals the total count, performs completion;
                // every other worker ends with Success.
                if (currentNode.myInt != workRequestWorkFeature.getTotalActorsCount()) {
                    return NodeResult.Success;
                }

                workRequestBlackboardComponent.myBlackboard.remove(SystemStrings.str_acceptedForWork);

                removeProgressBar(workRequestBlackboardComponent);

                // The work feature's own completion feature takes priority over the workCompleted
                // feature on the target's descriptor.
                FeatureBase featureBase = workRequestWorkFeature.getWorkCompletedFeature();
                
                if (featureBase == null) {
                    featureBase = workRequestBindings.myGameObjectDescriptor.getFeature(SystemStrings.str_workCompleted);
                }

                // For each role, the dots matching the first actor data's interaction dot are
                // collected and freed from the busy list.
                for (int j = 0; j < workRequestWorkFeature.getActorRoles().Count; j++) {
                    myDotsResult.clear();
                    DotComponent workRequestDotComponent = itemWorkOn.GetComponent<DotComponent>(DotComponent.index);
                    workRequestDotComponent.CollectDotsByData(workRequestWorkFeature.getActorData(workRequestWorkFeature.getActorRoles()[j], 0).myInteractionDot, myDotsResult);

                    for (int k = 0; k < myDotsResult.size(); k++) {
                        workRequestDotComponent.RemoveBusyDot(myDotsResult.get(k).myId);
                    }
                }

                // The target leaves the under-construction state before the completion actions
                // run.
                EntityUtils.setUnderConstruction(itemWorkOn, false);

                if (featureBase != null) {
                    // When the completion actions finish, the target's workCompleted particle
                    // effect is restarted, or a new upward spray is made if there is none. The
                    // effect is placed at the target's position with z reduced by 300. Nothing
                    // happens if the target has no particles component.
                    featureBase.doActions(itemWorkOn, new ActionCallback(() => {
                        ObjectTransform itemTransform = itemWorkOn.GetComponent<ObjectTransform>(ObjectTransform.index);
                        ParticlesComponent particlesComponent = itemWorkOn.GetComponent<ParticlesComponent>(ParticlesComponent.index);

                        if (particlesComponent != null) {
                            ParticlesObject particlesObject = particlesComponent.FindParticle(SystemStrings.str_workCompleted);
                            if (particlesObject == null) {
                                particlesObject = ParticlesEffects.upwardSpray(GameContext.getApp().particleTexture, GameContext.getApp().particleSequence);
                                particlesObject.play();
                            }
                            else {
                                particlesObject.stop();
                                particlesObject.play();
                            }

                            Vector3 workRequestEntityViewPosition = itemTransform.GetBaseObject().transform.position;

                            particlesObject.transform.position = new Vector3(workRequestEntityViewPosition.x, workRequestEntityViewPosition.y, workRequestEntityViewPosition.z - 300f);
                        }
                    }));
                }

                // A returned-to-base feature, taken from the work feature or else from the
                // descriptor, is stored on the worker's blackboard when one exists.
                FeatureBase returnedToBaseFeature = workRequestWorkFeature.getReturnedToBaseFeature();
                
                if (returnedToBaseFeature == null) {
                    returnedToBaseFeature = workRequestBindings.myGameObjectDescriptor.getFeature(SystemStrings.str_returnedToBase);
                }

                if (returnedToBaseFeature != null) {
                    workerBlackboardComponent.myBlackboard.set(SystemStrings.str_returnedToBase, returnedToBaseFeature);
                }

                workerBlackboardComponent.myBlackboard.remove(SystemStrings.str_workPercentage);

                GameContext.eventRouter.fireEvent<FinishWorkOnItemEvent>(new FinishWorkOnItemEvent(worker, itemWorkOn));
                return NodeResult.Success;
            }

            // Progress is kept as a fraction done plus the time it was last saved, and a missing
            // fraction counts as 0. Remaining time is totalTime × (1 − fraction) minus the time
            // since the snapshot; with 4 s total, a saved fraction of 0.25 and 1 s elapsed, 2 s
            // remain.
            object lastCheckpointObj = workRequestBlackboardComponent.myBlackboard.get(SystemStrings.str_workPercentage);
            object devTime = workRequestBlackboardComponent.myBlackboard.get(str_lastTimeSnapshot);
            float savedCheckpoint = lastCheckpointObj == null ? 0f : (float) lastCheckpointObj;
            float currTime = GameTime.GetRealtimeSinceStartup(true);
            float currRange = totalTime * (1f - savedCheckpoint) - (currTime - (float) devTime);

            if (currRange > 0) {
                // WORK IN PROGRESS - все еще работаем
                if (currentNode.myInt == workRequestWorkFeature.getTotalActorsCount()) {
                    float finalCheckpointValue = 1f - (currRange / totalTime);
                    workRequestBlackboardComponent.myBlackboard.set(SystemStrings.str_workPercentage, finalCheckpointValue);
                    workRequestBlackboardComponent.myBlackboard.set(str_lastTimeSnapshot, currTime);

                    updateProgressBar(workRequestBlackboardComponent, finalCheckpointValue);
                }

                return NodeResult.Running;
            }

            // Time is up. The worker is marked stopping so that later ticks take the stopping
            // branch, looping sound is stopped, and the animation is stopped.
            workerBlackboardComponent.myBlackboard.set(SystemStrings.str_workingProcess, SystemStrings.str_stopping);

            if (workRequestWorkFeature.mySoundDuringAction) {
                PlaySoundAction.stopAudioSource(worker, workRequestWorkFeature.mySoundLabel);
            }

            AnimationComponent workerStateComponent = worker.GetComponent<AnimationComponent>(AnimationComponent.index);
            // After the animation stops, the saved FPS is restored and the target's role counter
            // is cleared, so the next job starts again at ActorData index 0. Playback then
            // restarts and the worker is marked stopped.
            workerStateComponent.Stop(new ActionCallback(() => {
                if (workerBlackboardComponent.myBlackboard.containsKey(str_originalWorkFPS)) {
                    workRequestBlackboardComponent.myBlackboard.set(personRole, null);
                    personMeshAnimator.setCurrentSequenceFPS(TypeConvert.asInt(workerBlackboardComponent.myBlackboard.get(str_originalWorkFPS)));
                    workerBlackboardComponent.myBlackboard.remove(str_originalWorkFPS);
                }

                workerStateComponent.StartPlaying();
                workerBlackboardComponent.myBlackboard.set(SystemStrings.str_workingProcess, SystemStrings.str_stopped);
            }), SequenceSwitchType.Normal);

            // Completion happens on a later tick, once the stopped state is seen.
            return NodeResult.Running;
        }

        /// <summary>
        /// Handles requests that do not come from an actor work feature. The arrival event fires
        /// once, guarded by the arrived marker, and the worker then stays Running until its state
        /// is cancelled, when the marker is cleared.
        /// </summary>
        private NodeResult doObjectWorkJob(ForwardingEntity worker) {
            BlackboardComponent blackboardComponent = worker.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            WorkerState workerState = worker.GetComponent<WorkerState>(WorkerState.index);
            ForwardingEntity target = workerState.myWorkRequest.myEntity;

            if ((Str) blackboardComponent.myBlackboard.get(SystemStrings.str_workingProcess) != SystemStrings.str_arrived) {
                GameContext.eventRouter.fireEvent<WorkerArrivedEvent>(new WorkerArrivedEvent(worker, target));
                blackboardComponent.myBlackboard.set(SystemStrings.str_workingProcess, SystemStrings.str_arrived);
            }

            if (workerState.myIsCancelled) {
                blackboardComponent.myBlackboard.remove(SystemStrings.str_workingProcess);
                return NodeResult.Success;
            }

            return NodeResult.Running;
        }

        /// <summary>
        /// The path is chosen by whether the worker's current request comes from an actor work
        /// feature.
        /// </summary>
        public override NodeResult doJob(ForwardingEntity worker, Blackboard blackboard, NodeResult result = NodeResult.Running) {
            if (worker.GetComponent<WorkerState>(WorkerState.index).myWorkRequest.myIsActorWorkFeature) {
                return doWorkQueueJob(worker, blackboard, result);
            }

            return doObjectWorkJob(worker);
        }

        /// <summary>
        /// Every progress bar taken from the pool and not yet returned, shared by all node
        /// instances.
        /// </summary>
        private static readonly HashSet<ProgressBarControl> activeProgressBars = new HashSet<ProgressBarControl>();

        /// <summary>
        /// Listens for level completion and level unload and returns every tracked bar to the pool,
        /// so none carry over to the next level.
        /// </summary>
        private class ProgressBarCleaner {
            public ProgressBarCleaner() {
                GameContext.eventRouter.registerListener<TriggerCompletedEvent>(onTriggerCompletedEvent);
                GameContext.eventRouter.registerListener<LevelUnLoadedEvent>(onLevelUnLoadedEvent);
            }

            /// <summary>
            /// Bars are deactivated and pooled while the set is enumerated, and the set is cleared
            /// afterwards, because removing items during enumeration would invalidate the
            /// enumerator.
            /// </summary>
            private void resetProgressBars() {
                var iterator = activeProgressBars.GetEnumerator();

                while (iterator.MoveNext()) {
                    ProgressBarControl progressBar = iterator.Current;
                    progressBar.setActive(false);
                    ProgressBarControl.pushToPool(progressBar);
                }

                activeProgressBars.Clear();
            }


            private void onTriggerCompletedEvent(TriggerCompletedEvent e) {
                // Only the trigger action named levelCompleted resets the bars.
                if (e.TRIGGER_ACTION == "levelCompleted") {
                    resetProgressBars();
                }
            }


            private void onLevelUnLoadedEvent(LevelUnLoadedEvent e) {
                resetProgressBars();
            }
        }

        /// <summary>
        /// Static field initializers run in declaration order, so the tracking set already exists
        /// when this cleaner is created and registers its listeners.
        /// </summary>
        private static ProgressBarCleaner myStatic = new ProgressBarCleaner();

        /// <summary>
        /// Returns the target's bar to the pool and removes it from both the tracking set and the
        /// blackboard; it does nothing when no bar is stored.
        /// </summary>
        private static void removeProgressBar(BlackboardComponent workRequestBlackboardComponent) {
            ProgressBarControl progressBar = workRequestBlackboardComponent.myBlackboard.get(str_workProgressBar) as ProgressBarControl;
            
            if (progressBar != null) {
                activeProgressBars.Remove(progressBar);

                progressBar.setActive(false);
                ProgressBarControl.pushToPool(progressBar);
                workRequestBlackboardComponent.myBlackboard.remove(str_workProgressBar);
            }
        }

        public static ProgressBarControl GetProgressBar(BlackboardComponent bc) {
            // Null when no bar is stored or when the stored value is not a ProgressBarControl.
            return bc.myBlackboard.get(str_workProgressBar) as ProgressBarControl;
        }

        private static void updateProgressBar(BlackboardComponent bc, float value) {
            ProgressBarControl progressBar = GetProgressBar(bc);

            if (progressBar != null) {
                progressBar.setValue(value, false);
            }
        }
        
        /// <summary>
        /// Takes a bar from the pool for the given resource, tracks it, stores it on the given
        /// blackboard and attaches it under the entity's base object.
        /// </summary>
        private static void addProgressBar(ForwardingEntity entity, BlackboardComponent blackboardComponent, Str progressBarResourceName, bool addUnitHeight = true) {
            MeshAnimationComponent myMeshAnimationComponent = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);

            ProgressBarControl progressBar = ProgressBarControl.getFromPool(progressBarResourceName);
            activeProgressBars.Add(progressBar);
            progressBar.setActive(true);
            
            blackboardComponent.myBlackboard.set(str_workProgressBar, progressBar);
            ObjectTransform objectTransform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);

            float offsetHeight = myMeshAnimationComponent.Animator().getBoundsMaxY(objectTransform) + 0.08f ;

            // With addUnitHeight the bar sits 0.08 above the top of the entity's animated bounds;
            // without it the vertical offset is 0.
            if (addUnitHeight == true) {
                offsetHeight = myMeshAnimationComponent.Animator().getBoundsMaxY(objectTransform) + 0.08f;
            }
            else {
                offsetHeight = 0f;            
            }
            
            // The z offset is PROGRESSBAR_Z minus the entity's z.
            objectTransform.GetBaseObject().addChild(progressBar, new Vector3(0f, offsetHeight, ProgressBarControl.PROGRESSBAR_Z - objectTransform.z), false);
        }
    }
}
