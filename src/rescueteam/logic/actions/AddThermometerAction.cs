/*
 * Game action that shows a thermometer progress bar over an entity and opens the fail window when
 * the bar fills, unless a stop condition is met first. process reads the fill time and the stop
 * condition from level strings, builds the bar, starts a linear 0-to-1 tween and wires event and
 * variable listeners that pause, resume or restart that tween. Once the fill passes 70 %, the bar
 * flies up and grows, and a restart flies it back down. The fill tween, the listeners and the fly
 * tweens live in instance fields shared by the closures, and a destroy handler on the entity
 * releases them.
 */
using System;
using UnityEngine;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.ui;
using ni.game.based;
using ni.game.based.ui;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.events;

using ni.game.logic;
using ni.serialization;
using ni.utils.str;

using ni.game.gameresources.events;
using rescueteam.ui;

using EditorEvents;
using Audio;
using Collections;
using Tweening;

using Editor;

namespace rescueteam.logic.actions {
    public class AddThermometerAction : ActionBase {

        /// <summary>
        /// Window control holding the bar and its background; the fly-up and fly-down tweens move
        /// and scale it.
        /// </summary>
        private UIWindowBaseObject myProgressbarControl;
        private NIProgressbarMesh myProgressbar;
        private MeshAnimatorObject myProgressbarBack;

        /// <summary>
        /// Scale of the control while it sits at the entity; the fly-up grows it from this value to
        /// Vector3.one.
        /// </summary>
        private static Vector3 progressbarControlScale0 = new Vector3(0.6f, 0.6f, 1);
        /// <summary>
        /// Target the control flies toward once the fill passes timeCoeff.
        /// </summary>
        private Vector3 myProgressbarControlPosition1 = new Vector3(0, 4.25f, -50);
        
        private readonly static Str str_DataWindows_thermometerProgress = Str.create("Data/Windows/thermometerProgress");
        private readonly static Str str_thermometerTime = Str.create("thermometerTime");
        private readonly static Str str_thermometerStopCondition = Str.create("thermometerStopCondition");
        private readonly static Str str_canCallPlane = Str.create("canCallPlane");

        /// <summary>
        /// Fill time in milliseconds when the level string holds a number; it is not used once
        /// myThermometerTimeVarName is set.
        /// </summary>
        private int myThermometerTime;
        private Str myThermometerTimeVarName;

        private FloatTween myProgressbarTween;
        private ITweener myProgressbarControlMovingTweenUp;
        private ITweener myProgressbarControlMovingTweenDown;

        /// <summary>
        /// Fill fraction at which the bar flies up, the alarm plays and red circles start on the
        /// entity.
        /// </summary>
        private const float timeCoeff = 0.7f;
        /// <summary>
        /// Start position: the entity's x and y with z fixed at 500, set in process and used as the
        /// origin of both fly tweens.
        /// </summary>
        private Vector3 myProgressbarControlPosition0;
        /// <summary>
        /// Lets the fly-up fire only once per fill; the fly-down callback clears it so that a
        /// restarted fill can fly up again.
        /// </summary>
        private bool myIsProgressbarOnTop;

        private IListenerHolder myDeliveryListenerHolder;
        private IListenerHolder myActionEventListener;

        private string myGameOverMessage;
        /// <summary>
        /// When true, the bar shows max minus progress, so it empties rather than fills.
        /// </summary>
        private bool myDecrease;
        /// <summary>
        /// Routes the fail path through a before-credits scene before the fail window opens.
        /// </summary>
        private bool mySceneBeforeCredits;

        public override void loadFromJson(JsonSerializer json) {
            base.loadFromJson(json);
            this.myGameOverMessage = json.getString("gameOverMessage", "");
            this.myDecrease = json.getBool("decrease", false);
            this.mySceneBeforeCredits = json.getBool("SceneBeforeCredits", false);
        }

        public override ActionBase createInstance() {
            return new AddThermometerAction();
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete) {
            base.process(feature, entity, complete);

            // An invalid entity gets no bar; the action still completes.
            if (!EntityUtils.isEntityValid(entity)) {
                complete.Invoke();
                return;
            }

            LevelObject lvl = LevelObject.getLevelObject();
            string timeThermometerStr = lvl.getLevelString(str_thermometerTime).ToString();
            
            // A leading $ names a logic variable whose value is read when the tween is built, e.g.
            // "$heatTime" reads variable heatTime; any other text is parsed as milliseconds.
            if (timeThermometerStr.StartsWith("$")) {
                this.myThermometerTimeVarName = Str.create(timeThermometerStr.Substring(1));

            } else if (!String.IsNullOrEmpty(timeThermometerStr)) {
                try {
                    
                    this.myThermometerTime = NIMathUtils.ParseToInt(timeThermometerStr);
                } catch(Exception ex) {
                    GameContext.errorManager.registerException(ex);
                    this.myThermometerTime = 0;
                }
            } else {
                // With no thermometerTime set, nothing is built and the action just completes.
                complete.Invoke();
                return;
            }

            // Expected as name=value, e.g. "rescued=5" stops the thermometer once variable rescued
            // reaches 5; parts 0 and 1 are read further down.
            String[] stopCondition = lvl.getLevelString(str_thermometerStopCondition).ToString().Split('=');

            myProgressbarControl = GameContext.windowManager.createAsControl<UIWindowBaseObject>(str_DataWindows_thermometerProgress.String);
            myProgressbarControl.loadFromFile(str_DataWindows_thermometerProgress);

            myProgressbar = myProgressbarControl.getChildByName<NIProgressbarMesh>("thermometerbar");
            // Starts at zero progress, which shows as full in decrease mode.
            this.setProgressBarValue(0);

            myProgressbarBack = myProgressbarControl.getChildByName<MeshAnimatorObject>("thermometerback");
            
            myProgressbarControl.transform.localScale = progressbarControlScale0;

            ObjectTransform posComp = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            myProgressbarControlPosition0 = new Vector3(posComp.x, posComp.y, 500f);
            myProgressbarControl.transform.position = myProgressbarControlPosition0;
            myProgressbarControl.removeCollider();
            myIsProgressbarOnTop = false;
            // Duration is getThermometerTime in milliseconds divided by 1000, e.g. 20000 gives a
            // 20 s tween from 0 to 1. Each step redraws the bar, and the first step at or above
            // timeCoeff triggers the fly-up.
            myProgressbarTween = new FloatTween(getThermometerTime() / 1000.0f, 0, 1.0f, EaseFunctions2.Linear, delegate (object value) {
                float fValue = (float) value;
                this.setProgressBarValue(fValue);
                if (fValue >= timeCoeff && !myIsProgressbarOnTop) {
                    myIsProgressbarOnTop = true;
                    GameContext.audioManager.playSound("thermometer_fly");

                    // The fly-up tween is built once and reused, and Rewind restarts it on later
                    // fills. Over 1.5 s it moves the control from the start position by the delta
                    // toward myProgressbarControlPosition1 and scales it from 0.6 to 1.
                    if (this.myProgressbarControlMovingTweenUp == null) {
                        Vector3 deltaPosition = ComponentUtils.WithZ(myProgressbarControlPosition1 - myProgressbarControlPosition0);
                        Vector3 deltaScale = Vector3.one - progressbarControlScale0;

                        this.myProgressbarControlMovingTweenUp = new FloatTween(1.5f, 0, 1, EaseFunctions2.QuadInOut, delegate (object val) {
                            float fVal = (float)val;
                            myProgressbarControl.transform.position = myProgressbarControlPosition0 + deltaPosition * fVal;
                            myProgressbarControl.transform.localScale = progressbarControlScale0 + deltaScale * fVal;
                        }, false);
                    }
                    this.myProgressbarControlMovingTweenUp.Rewind();
                    TweenManager.addTween(myProgressbarControlMovingTweenUp);

                    GameContext.audioManager.playSound("alarm");

                    RescueTeamUIHelper.addCirclesEffect(entity, SystemStrings.str_red, 100500);
                }
            }, true);
            // Runs when the bar is full. In relax mode nothing happens, so the thermometer cannot
            // fail the level there. Otherwise the bar hides and the fail window opens, either
            // directly or after the before-credits scene reports finishSceneBeforeCredits.
            this.myProgressbarTween.SetCallback(delegate ()  {
                if (GameContext.gameMode() != RescueTeamStrings.str_relax) {
                    this.myProgressbarControl.setActive(false);
                    if (this.mySceneBeforeCredits) {
                        GameContext.eventRouter.fireEvent(new ni.game.logic.TriggerCompletedEvent("startSceneBeforeCredits", null));
                        myActionEventListener = GameContext.eventRouter.registerListener<ActionEvent>(delegate (ActionEvent evt) {
                            if (evt.ACTION == "finishSceneBeforeCredits") {
                                OpenFailedMenuAction.openFailWindow(this.myGameOverMessage);
                            }
                        });
                    } else {
                        OpenFailedMenuAction.openFailWindow(this.myGameOverMessage);
                    }
                }
            });

            // The tween only advances while it is registered with TweenManager; freeze and
            // continue below remove it and add it back.
            TweenManager.addTween((ITweener)this.myProgressbarTween);

            // Hides the bar when the level is about to unload.
            myActionEventListener = GameContext.eventRouter.registerListener<ActionEvent>(delegate (ActionEvent evt) {
                if (evt.ACTION == "beforeLevelUnLoaded" && myProgressbarControl != null) {
                    myProgressbarControl.setActive(false);
                }
            });

            // Handles the thermometer:continue, thermometer:freeze and thermometer:restart action
            // events until the stop condition unlistens this listener.
            myDeliveryListenerHolder = GameContext.eventRouter.registerListener<ActionEvent>(delegate (ActionEvent evt) {
                switch (evt.ACTION) {
                case "thermometer:continue":
                    // Resume plus re-adding carries on from the value where freeze left off; the
                    // running check keeps the tween from being added twice.
                    if (this.myProgressbarTween != null && !TweenManager.isTweenRunning(this.myProgressbarTween)) {
                        this.myProgressbarTween.Resume();
                        TweenManager.addTween((ITweener)this.myProgressbarTween);
                    }
                    break;
                case "thermometer:freeze":
                    TweenManager.removeTween(this.myProgressbarTween);
                    break;
                case "thermometer:restart":
                    // Restart sends the fill back to 0 and cancels any fly-up in progress.
                    this.myProgressbarTween.Rewind();
                    if (!TweenManager.isTweenRunning(this.myProgressbarTween)) {
                        TweenManager.addTween((ITweener)this.myProgressbarTween);
                    }

                    TweenManager.removeTween(myProgressbarControlMovingTweenUp);

                    // The fly-down is built from wherever the control is now, so a half-finished
                    // fly-up returns smoothly. It runs from 1 to 0 over 1.5 s back to the start
                    // position and scale, and it is skipped if one is already running.
                    if (!TweenManager.isTweenRunning(myProgressbarControlMovingTweenDown)) {
                        Vector3 deltaPosition = ComponentUtils.WithZ(myProgressbarControl.transform.position - myProgressbarControlPosition0);
                        Vector3 deltaScale = myProgressbarControl.transform.localScale - progressbarControlScale0;

                        GameContext.audioManager.playSound("temperature_stop");

                        this.myProgressbarControlMovingTweenDown = new FloatTween(1.5f, 1, 0, EaseFunctions2.QuadInOut, delegate (object val) {
                            float fVal = (float)val;
                            myProgressbarControl.transform.position = myProgressbarControlPosition0 + deltaPosition * fVal;
                            myProgressbarControl.transform.localScale = progressbarControlScale0 + deltaScale * fVal;
                        }, false);

                        // Until the fly-down ends, the on-top flag stays set, so a refill past
                        // timeCoeff cannot start a new fly-up.
                        myProgressbarControlMovingTweenDown.SetCallback(delegate () {
                            GameContext.audioManager.playSound("temperature_start");
                            myIsProgressbarOnTop = false;
                            myProgressbarControlMovingTweenDown.destroy();
                        });

                        TweenManager.addTween(myProgressbarControlMovingTweenDown);
                    }

                    // Restart also sets canCallPlane to 1 and clears the red circles.
                    GameContext.logicManager.setVariableValue(str_canCallPlane, 1);
                    RescueTeamUIHelper.removeCirclesEffect(entity);
                    break;
                }
            });
            
            // Once the named variable reaches conditionValue, the thermometer stops for good:
            // restart events are ignored, the three tweens are removed, the entity is renamed
            // thermometerStopped and the bar and background entities are destroyed.
            Str varName = Str.create(stopCondition[0]);
            int conditionValue = NIMathUtils.ParseToInt(stopCondition[1]);
            CalcVarBase conditionVar = GameContext.logicManager.getVariable(varName);

            // The returned id is kept so that the destroy handler can remove this listener.
            ulong callbackStopThermometer = conditionVar.addValueListener(delegate(CalcVarBase calcVar, float oldValue, float newValue) {
                if (TypeConvert.asFloat(newValue) >= conditionValue) {

                    if (this.myDeliveryListenerHolder != null) {
                        this.myDeliveryListenerHolder.unlisten();
                    }

                    RescueTeamUIHelper.removeCirclesEffect(entity);
                    TweenManager.removeTween(myProgressbarTween);
                    TweenManager.removeTween(myProgressbarControlMovingTweenDown);
                    TweenManager.removeTween(myProgressbarControlMovingTweenUp);

                    ChangeObjName.changeObjName(entity, Str.create("thermometerStopped"));

                    if (myProgressbarBack != null) {
                        EntityUtils.destroyGameplayEntity(myProgressbarBack.getEntity(), "destroyTween");
                    }

                    if (myProgressbar != null) {
                        EntityUtils.destroyGameplayEntity(myProgressbar.getEntity(), "destroyTween");
                    }
                }
            });

            // When the entity's object is destroyed, the value listener, both event listeners held
            // in fields and the three tweens are released, so no closure keeps working on the dead
            // entity.
            posComp.GetBaseObject().addDestroyHandler(delegate () {
                conditionVar.removeValueListener(callbackStopThermometer);
                if (this.myDeliveryListenerHolder != null) {
                    this.myDeliveryListenerHolder.unlisten();
                }

                if (this.myActionEventListener != null) {
                    this.myActionEventListener.unlisten();
                }

                TweenManager.removeTween(this.myProgressbarTween);
                TweenManager.removeTween(this.myProgressbarControlMovingTweenUp);
                TweenManager.removeTween(this.myProgressbarControlMovingTweenDown);
            });

            complete.Invoke();
        }

        private void setProgressBarValue(float value) {
            // Decrease mode mirrors the value, e.g. with max 1, a progress of 0.3 shows as 0.7.
            this.myProgressbar.setValue(this.myDecrease ? this.myProgressbar.getMaxValue() - value : value);
        }

        private int getThermometerTime() {
            // The base time comes from the named variable when there is one, else from the parsed
            // number. A purchased shop item 3 scales it by GameConfig.ShopItem3Coeff and relax
            // mode doubles it, e.g. 20000 becomes 40000 in relax mode without the item.
            int res = 0;
            if (!Str.isNullOrEmpty(this.myThermometerTimeVarName)) {
                res = GameContext.logicManager.getVariableValueAsInt(this.myThermometerTimeVarName);
            } else {
                res = myThermometerTime;
            }

            if (RescueTeamLogicHelper.isShopItemPurchased(3)) {
                res = (int)(res * GameConfig.ShopItem3Coeff);
            }

            if (GameContext.gameMode() == RescueTeamStrings.str_relax) {
                res = res * 2;
            }

            return res;
        }
    }
}
