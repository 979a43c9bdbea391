/*
 * Drives the game by itself for automated play-throughs, as two cooperating scheduled jobs. The
 * full-bot job repeatedly calls Step, which runs a small state machine (IntroState,
 * StartLevelState, LevelEndState): it dismisses known dialogs, loads the current level, presses
 * Start, and then waits for the Next button or a 180 time limit before advancing or retrying. Once
 * a level is started, StartBot runs a gameplay job that clicks every visible, unobscured entity
 * animator in random order and sometimes triggers a random feature from an entity's features menu.
 * Tick toggles between these modes, and StopFullBot and StopBot cancel the jobs in turn.
 */
using System;
using System.Collections.Generic;
using Audio;
using Collections;
using Editor;
using EditorEvents;
using ni.animation.mesh;
using ni.game.based;
using ni.game.based.ui;
using ni.game.logic;
using ni.game.logic.features;
using ni.ui;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using Tweening;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace App {
    public class AutoPlayer  {
        /// <summary>
        /// Reused buffer that collects the click delegates found in one gameplay pass. It is
        /// drained completely at the end of each pass.
        /// </summary>
        private List<ActionCallback> myVoidDelegates = new List<ActionCallback>();
        /// <summary>
        /// The current step of the level-cycling state machine. Each state replaces it with a fresh
        /// instance, so per-state counters start from zero on every entry.
        /// </summary>
        private BotState myState = new IntroState();
        private int myCurrentLevel = 1;

        /// <summary>
        /// Measures how long a level takes, from the delayed Start click until the Next button
        /// appears or the time limit is hit.
        /// </summary>
        private readonly StopwatchTimer watcher = new StopwatchTimer("Bot");

        /// <summary>
        /// Shared raycast buffer, so FindAnimatorAt never sees more than 10 hits per ray.
        /// </summary>
        private static readonly RaycastHit[] myRaycastHits = new RaycastHit[10];

        /// <summary>
        /// Static, so every AutoPlayer instance sees the same two jobs.
        /// </summary>
        private static ScheduledJob myFullBotJob;
        private static ScheduledJob myBotJob;

        private bool myStarted;

        /// <summary>
        /// The full-bot job calls this each time it fires. The state machine depends on those
        /// repeated calls to move from one state to the next.
        /// </summary>
        void Step() {
            myState.Act(this);
        }

        private abstract class BotState {
            public abstract void Act(AutoPlayer player);

            /// <summary>
            /// Clicks a scene object by its GameObject name, but only if it exists and has an
            /// NIButtonMesh; otherwise it returns false and does nothing.
            /// </summary>
            public bool TryClickButton(string name) {
                Transform button = GameObject.Find(name)?.transform;
                if (button != null) {
                    var buttonMesh = button.GetComponent<NIButtonMesh>();
                    if (buttonMesh != null) {
                        buttonMesh.createClickJob();
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Buttons are tried in this fixed order, and at most one is clicked per call, so
            /// several open dialogs are dismissed on successive steps.
            /// </summary>
            public bool TryClickKnownButtons() {
                if (TryClickButton("Action_button")) {
                    return true;
                }

                if (this.TryClickButton("SkipComicsButton")) {
                    return true;
                }

                if (this.TryClickButton("SkipButton")) {
                    return true;
                }

                if (this.TryClickButton("OkButton")) {
                    return true;
                }

                return false;
            }
        }

        private class IntroState : BotState {
            private int myCounter;

            public override void Act(AutoPlayer player) {
                if (this.TryClickKnownButtons()) {
                    return;
                }

                // On the first step with no dialog to dismiss, it only counts and waits. This
                // gives the UI one more tick to settle before a level load.
                if (myCounter == 0) {
                    myCounter++;
                    return;
                }

                // Counts tries of the same level. LevelEndState resets it on success and uses it
                // to decide between a retry and a skip.
                player.myAttempt++;

                LoadLevel(player.myCurrentLevel);


                player.myState = new StartLevelState();
            }
        }


        private class StartLevelState : BotState {
            public override void Act(AutoPlayer player) {
                if (this.TryClickKnownButtons()) {
                    return;
                }

                Transform d = GameObject.Find("StartButton")?.transform;
                if (d != null) {
                    NIButtonMesh button = d.GetComponent<NIButtonMesh>();
                    if (button != null) {
                        button.createClickJob();
                        // The 1000 delay lets the Start click take effect before the bot and the
                        // level timer begin. The state switches immediately below, so the start is
                        // not clicked twice.
                        GameContext.jobProcessor.Schedule(1000, delegate {
                            GameContext.eventRouter.fireEvent(new MouseClickEvent(true));
                            player.StartBot();
                            player.watcher.StartTimer();
                            // On the fourth try (attempt goes 1, 2, 3, 4), the bot adds gameplay
                            // resources, probably to get a stuck level through.
                            if (player.myAttempt == 4) {
                                DebugTools.AddGameplayResources(false);
                            }
                        }, "click", false, 0);
                        player.myState = new LevelEndState();
                    }
                }
            }
        }

        private class LevelEndState : BotState {
            public override void Act(AutoPlayer player) {
                if (this.TryClickKnownButtons()) {
                    return;
                }

                Transform d = GameObject.Find("NextButton")?.transform;
                if (d != null) {
                    NIButtonMesh button = d.GetComponent<NIButtonMesh>();
                    if (button != null) {
                        // Logs the level number and the elapsed time read from the timer.
                        Debug.Log("Уровень " + player.myCurrentLevel + " пройден за " + player.watcher.StopTimer());
                        button.createClickJob();
                        GameContext.jobProcessor.Schedule(0, delegate { GameContext.eventRouter.fireEvent(new MouseClickEvent(true)); },
                            "click", false, 0);
                    }

                    // Success: the attempt counter is reset, the level index advances, and the
                    // next IntroState loads that level.
                    player.myAttempt = 0;
                    player.myCurrentLevel++;
                    player.myState = new IntroState();
                } else {
                    // With no Next button yet, nothing happens until more than 180 has elapsed on
                    // the timer. After that, attempts 1-3 retry the same level through IntroState,
                    // which increments the attempt. When myAttempt is 4, the bot logs an error and
                    // moves on to the next level.
                    if (player.watcher.StopTimer() > 180f) {
                        if (player.myAttempt < 4) {
                            Debug.LogWarning("Уровень " + player.myCurrentLevel + " прошло " + player.watcher.StopTimer() +
                                             " попытка номер " + player.myAttempt + " провалена");
                        } else {
                            Debug.LogError("не получается пройти уровень " + player.myCurrentLevel);
                            player.myAttempt = 0;
                            player.myCurrentLevel++;
                        }

                        player.myState = new IntroState();
                    }
                }
            }
        }

        /// <summary>
        /// Casts a ray through the screen point of the given x/y at depth 1000 and returns the
        /// first hit collider that the window manager has registered as a MeshAnimator. It returns
        /// null if no such collider is hit.
        /// </summary>
        private static MeshAnimator FindAnimatorAt(Vector3 position) {
            int num = Physics.RaycastNonAlloc(
                GameContext.getCamera()
                    .ScreenPointToRay(GameContext.getCamera()
                        .WorldToScreenPoint(new Vector3(position.x, position.y, 1000f))),
                myRaycastHits, float.PositiveInfinity);
            for (int i = 0; i < num; i++) {
                MeshAnimator meshAnimator = GameContext.windowManager.getRegisteredCollider(myRaycastHits[i].collider) as MeshAnimator;
                if (meshAnimator != null) {
                    return meshAnimator;
                }
            }

            return null;
        }

        /// <summary>
        /// Toggle entry point. If the full bot is running, everything stops. Inside a numbered
        /// level, the gameplay bot is stopped if running and started otherwise. Outside a level,
        /// the full level-cycling bot starts.
        /// </summary>
        public void Tick() {
            if (myStarted) {
                StopFullBot();
                return;
            }

            LevelObject initializedLevelObject = LevelObject.getLevelObject();
            if (initializedLevelObject != null && initializedLevelObject.getLevelNum() > 0) {
                if (myBotJob != null) {
                    StopBot();
                    return;
                }

                StartBot();
            } else {
                StartFullBot();
            }
        }

        /// <summary>
        /// Left-pads the number with zeros to at least three digits. For example, 7 becomes
        /// "Data/Levels/level007", while 1234 stays "level1234".
        /// </summary>
        private static void LoadLevel(int levelNum) {
            string text = levelNum.ToString();

            for (; text.Length < 3;) {
                text = "0" + text;
            }

            GameContext.levelManager.loadLevelAsync(Str.create("Data/Levels/level" + text), 0, true, false);
        }

        private void StartFullBot() {
            // Turns off the tutorial-scripts state and the stored hint checkbox before cycling
            // starts.
            OptionsWindow.lastTutorialScriptsState = false;
            GameContext.userProfile.putBoolValue("CURRENT_HINT_CHECKBOX_STATE", false);
            // Uses the general job processor, not the gameplay processor. The gameplay bot job is
            // scheduled separately on the gameplay processor.
            myFullBotJob = GameContext.jobProcessor.Schedule(3000, Step, "FullBotJob", true, 0);
            myStarted = true;
        }

        /// <summary>
        /// Cancels any earlier gameplay job first, so only one gameplay job exists at a time.
        /// </summary>
        private void StartBot() {
            if (myBotJob != null) {
                GameContext.gameplayProcessor.Cancel(myBotJob);
                myBotJob = null;
            }

            // Captured by the job delegate, so its value carries over between runs of the same
            // job. It is reset only when StartBot is called again.
            int menuCounter = 0;

            myBotJob = GameContext.gameplayProcessor.Schedule(3000, delegate() {
                IGenericIndexed<Entity> entities =
                    GameContext.entityEngine.getEntities(GameContext.entityEngine.createFilter(new[] {typeof(MeshAnimationComponent), typeof(NameComponent), typeof(EntityBindings)}).build());
                for (int i = 0; i < entities.size(); i++) {
                    ForwardingEntity fsmBinder = (ForwardingEntity)entities.get(i).Unwrap();

                    // Decor entities are never clicked or given features.
                    if (fsmBinder.GetComponent<ObjectTransform>(ObjectTransform.index).IsDecor()) {
                        continue;
                    }

                    MeshAnimator meshAnimator = null;
                    MeshAnimationComponent selfShowCollidersBinder = fsmBinder.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
                    if (selfShowCollidersBinder.Animator() != null) {
                        // The animator is clicked only if the raycast at its own position finds it
                        // first, which skips animators covered by another registered animator.
                        if (FindAnimatorAt(selfShowCollidersBinder.Animator().transform.position) ==
                            selfShowCollidersBinder.Animator()) {
                            meshAnimator = selfShowCollidersBinder.Animator();
                        }
                    }

                    // The counter runs 0..10 and is reset after reaching 11. That means features
                    // are tried on one pass out of every 11.
                    if (menuCounter == 0) {
                        TryRunFeature(fsmBinder);
                    }

                    if (meshAnimator != null && meshAnimator.myLBClickDelegate != null)
                        myVoidDelegates.Add(meshAnimator.myLBClickDelegate);
                }

                if (++menuCounter > 10)
                    menuCounter = 0;
                // Invokes the collected click delegates in random order, removing each one, so the
                // buffer is empty for the next pass.
                while (myVoidDelegates.Count > 0) {
                    int rnd = NIMathUtils.randomNormal(0, myVoidDelegates.Count);
                    myVoidDelegates[rnd].Invoke();
                    myVoidDelegates.RemoveAt(rnd);
                }
            }, "123", true, 0);
        }

        /// <summary>
        /// Picks one random valid feature from the entity's features menu and runs it if allowed.
        /// It does nothing unless the entity's blackboard exists, has no accepted-for-work entry,
        /// and does not have click actions disabled.
        /// </summary>
        private static void TryRunFeature(ForwardingEntity entity) {
            var canAct = false;

            BlackboardComponent blackboard = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            if (blackboard != null) {
                if (blackboard.myBlackboard != null) {
                    canAct = blackboard.myBlackboard.get(SystemStrings.str_acceptedForWork) == null &&
                          blackboard.myBlackboard.getValue<bool>(SystemStrings.str_clickActionsDisabled) == false;
                }
            }

            if (canAct) {
                if (EntityUtils.isUnderConstruction(entity)) { //skipping not constructed 
                    return;
                }

                var bindings = entity.GetComponent<EntityBindings>(EntityBindings.index);
                if (bindings != null) {
                    // Only entities currently bound to their descriptor's role are considered.
                    if (GameContext.gameObjectDescriptorManager.isEntityBindedToRole(bindings.myGameObjectDescriptor.getRole(), entity)) {
                        FeaturesMenuFeature featuresMenu = bindings.myGameObjectDescriptor.getFeature(SystemStrings.str_featuresMenu) as FeaturesMenuFeature;
                        if (featuresMenu != null) {
                            List<FeatureBase> upgradesOfType = featuresMenu.getValidFeatures();
                            if (upgradesOfType != null && upgradesOfType.Count > 0) {
                                int rnd = NIMathUtils.randomNormal(0, upgradesOfType.Count);
                                FeatureBase featureBase = upgradesOfType[rnd];
                                if (featureBase.getName().String == "demolish") { //  decreasing demolish number
                                    // A picked "demolish" goes ahead only when the random value is
                                    // 10 or less; otherwise this call does nothing.
                                    if (NIMathUtils.randomNormal(0, 100) > 10) {
                                        return;
                                    }
                                }

                                ActorWorkFeature
                                    workFeature = featureBase as
                                        ActorWorkFeature;
                                // Work features whose returned-to-base feature has a
                                // change-variables action are gated by those variables. Any other
                                // feature falls through to the plain canDoActions check below.
                                if (workFeature != null) {
                                    FeatureBase returnedToBaseFeature = workFeature.getReturnedToBaseFeature();
                                    if (returnedToBaseFeature != null) {
                                        ni.game.logic.actions.ActionBase withoutReturnHomeFeature =
                                            returnedToBaseFeature.getActionByType(
                                                SystemStrings.str_changeVariables);
                                        if (withoutReturnHomeFeature != null) {
                                            List<ni.utils.calc.CalcVarBase> changes =
                                                ((ni.game.logic.actions.ChangeVariablesAction)
                                                    withoutReturnHomeFeature).myVariables;
                                            for (int i = 0; i < changes.Count; i++) {
                                                ni.utils.calc.CalcVarBase varBaseChange = changes[i];
                                                // A change amount under 5 lowers the limit from 100
                                                // to 5. For example, a change of 2 with a global
                                                // variable of 3 is below 5, so the feature runs.
                                                // With a global value of 7, the next variable is
                                                // checked.
                                                int treshold = 100;
                                                if (varBaseChange
                                                        .getValue().asFloat() <
                                                    5.0f) {
                                                    treshold = 5;
                                                }

                                                if (GameContext.logicManager
                                                        .getVariable(
                                                            varBaseChange
                                                                .getName())
                                                        .getValue().asFloat() <
                                                    treshold) {
                                                    if (featureBase.canDoActions(null)) {
                                                        featureBase
                                                            .doActions(entity, null);
                                                        return;
                                                    }
                                                }
                                            }

                                            // If no variable was under its limit, or the feature
                                            // could not act, this returns without running
                                            // anything.
                                            return;
                                        }
                                    }
                                }

                                if (featureBase.canDoActions(null)) {
                                    featureBase.doActions(entity, null);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears myStarted before calling StopBot. Otherwise StopBot would route straight back
        /// here.
        /// </summary>
        private void StopFullBot() {
            if (myFullBotJob != null) {
                Debug.LogError("stop full bot");
                GameContext.jobProcessor.Cancel(myFullBotJob);
                myFullBotJob = null;
                myStarted = false;
            }

            StopBot();
        }

        /// <summary>
        /// Number of the current try of myCurrentLevel, set by the state classes.
        /// </summary>
        private int myAttempt;

        /// <summary>
        /// While the full bot is running, stopping routes through StopFullBot so both jobs end
        /// together.
        /// </summary>
        public void StopBot() {
            if (myStarted) {
                StopFullBot();
                return;
            }

            if (myBotJob != null) {
                GameContext.gameplayProcessor.Cancel(myBotJob);
                myBotJob = null;
            }
        }
    }
}
