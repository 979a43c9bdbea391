/*
 * Builds the lobby's main menu. On creation it finds child buttons and texts by name, wires their
 * clicks and hover tooltips, and subscribes to player-change and extra-lock-reset events. The
 * chosen gameplay mode is kept in GameContext as the current well. The two arrow buttons cycle
 * through the wells, setGameMode restores the choice from the profile, and the mode label follows
 * both. setupExtraMapLock decides whether the locker over the extra-map button stays, hides, or is
 * removed by a one-time animation, and isShowingLockAnimation suppresses tooltips while that
 * plays. One tooltip popup is shared statically by every instance and is hidden on creation and on
 * destruction.
 */
using System;
using System.Collections.Generic;
using C = ni.game;
using CE = ni.events;
using ni.utils.math;
using ni.utils.str;
using ni.game.tutorial;
using ni.game.gameresources.events;
using ni.game.gameresources;
using ni.game.logic;
using ni.game.based;
using ni.utils;
using ni.game.based.ui;
using ni.ui;
using ni.ui.alignment;
using ni.game.based.text;
using ni.utils.json;
using ni.camera;
using ni.animation.mesh;
using ni.core;
using UnityEngine;
using Tweening;
using Collections;
using Audio;
using EditorEvents2;

namespace rescueteam.ui
{
    public class MainMenuWindow : UIWindowBase
    {
        /// <summary>
        /// Localization key for the greeting. Its localized text goes through string.Format with
        /// the player name as the only argument.
        /// </summary>
        public static readonly Str str_helloPlayerKey = Str.create("%hello_player%");

        private NIButtonMesh myExitButton;
        private NIButtonMesh myDebugMapButton;
        private TextObjectTMP myUserName;

        private NIButtonMesh myPlayButtonExtra;
        private MeshAnimatorObject myPlayButtonExtraLocker;

        private TextObjectTMP myGameplayModeText;
        private NIButtonMesh myChangeGameplayModeButton0;
        private NIButtonMesh myChangeGameplayModeButton1;

        private TextObjectTMP myWelcomeText;
        /// <summary>
        /// Handle of the job that hides the greeting. It is cancelled on each player change and on
        /// destroy, so a pending hide cannot act on a newer greeting or run after teardown.
        /// </summary>
        private ScheduledJob myWelcomeTextHideJob;

        /// <summary>
        /// Name of the well chosen last by an arrow button or by setGameMode. It is passed to
        /// GameContext.setWell and used to build the label key.
        /// </summary>
        private Str currentGamePlayMode;

        /// <summary>
        /// Static, so the first window creates the popup and later windows reuse it. It is added to
        /// GameContext, not to this window, which is why destroy handlers only hide it.
        /// </summary>
        private static LobbyInfoPopup myGameplayModesTooltip;
        
        /// <summary>
        /// Hover-enter callbacks in registration order: the play, extra-play and mode-zone tooltips
        /// where those objects exist, then one for each play-mode button found.
        /// </summary>
        private readonly List<ActionCallback> myHoverEnterDelegateList = new List<ActionCallback>();
        /// <summary>
        /// Play-mode buttons that initPlayModeButton found, in newbie, expert, relax order,
        /// skipping any that are missing.
        /// </summary>
        private readonly List<NIButtonMesh> myPlayModeButtonList = new List<NIButtonMesh>();
        /// <summary>
        /// Set when the unlock sequence starts and cleared when the locker fade completes.
        /// showGameplayModesTooltip returns early while it is true.
        /// </summary>
        private bool isShowingLockAnimation = false;

        /// <summary>
        /// Fades the locker's alpha from 1 to 0. The tween on the next field grows its scale from 1
        /// to 1.3. Both are built lazily, then rewound and reused.
        /// </summary>
        private ITweener myExtraUnlockingTween1;
        private ITweener myExtraUnlockingTween2;
        /// <summary>
        /// Duration shared by both locker tweens, so the scale tween is stopped in the same
        /// callback that ends the fade.
        /// </summary>
        private const float removeLockerTweensDuration = 3f;

        /// <summary>
        /// Fog window opened for the unlock sequence with its FogSprite hidden. While it is
        /// non-null, setupExtraMapLock will not start a second sequence.
        /// </summary>
        private FogScreen myFogScreen;



        /// <summary>
        /// Order matters here: the locker is fetched before setupExtraMapLock uses it. The event
        /// lambdas may be registered before myUserName and myWelcomeText are fetched, because they
        /// read them only when fired.
        /// </summary>
        protected override void onCreated()
        {
            base.onCreated();

            // Without a selected player every button starts disabled. The PlayerChangedEvent
            // handler enables them again.
            if(!GameContext.userProfile.hasCurrentPlayer())
            {
                setAllButtonsEnabled(false);
            }
                

            GameContext.eventRouter.fireEvent(new ActionEvent("mainMenuWindowCreated"));

            myPlayButtonExtraLocker = getChildByName<MeshAnimatorObject>("PlayButtonExtraLocker");
            setupExtraMapLock();
            // On reset, the fade tween is removed, destroyed and cleared so the next unlock builds
            // a fresh one. The locker state is then worked out again from scratch.
            listenEvents<ExtraLockResetEvent>(evt =>
            {
                if(myExtraUnlockingTween1 != null)
                {
                    TweenManager.removeTween(myExtraUnlockingTween1);
                    myExtraUnlockingTween1.destroy();
                    myExtraUnlockingTween1 = null;
                }
                setupExtraMapLock();
            });

            // A player change shows the name, enables all buttons, restarts the greeting, restores
            // that player's mode from the profile and reapplies tutorial permissions.
            listenEvents<PlayerChangedEvent>(evt =>
            {
                var userName = GameContext.userProfile.getActivePlayerName();
                setUserName(userName);
                myUserName.setActive(true);
                setAllButtonsEnabled(true);

                // The pending hide is cancelled first, so after two quick player changes the older
                // job cannot hide the newer greeting early.
                GameContext.jobProcessor.Cancel(myWelcomeTextHideJob);
                // On 4:3 or narrower screens the greeting is never shown. Otherwise it is shown
                // and a job scheduled with delay 5000 hides it.
                if (CameraUtils.isCurrentAspect_4x3_OrLess())
                {
                    myWelcomeText.setActive(false);
                }
                else
                {
                    myWelcomeText.setText(string.Format(GameContext.locale.LocalizeKey(str_helloPlayerKey), userName), "");
                    myWelcomeText.setActive(true);
                    myWelcomeTextHideJob = GameContext.jobProcessor.Schedule(5000, () =>
                    {
                        myWelcomeText.setActive(false);
                    }, "WelcomeTextHideJob");
                }

                setGameMode();

                LogicHelper.setTutorialsPermissions();

            });

            myExitButton = getChildByName<NIButtonMesh>("ExitButton");
            if (myExitButton != null)
            {
                // Exit opens a fogged system confirmation. Only its action button quits, through
                // BaseBootManager.quit.
                myExitButton.addListener(btn =>
                {
                    ConfirmationWindowMesh confirmWin = GameContext.windowManager.openWindowWithFog<ConfirmationWindowMesh>
                        (GameSettings.ConfirmationWindowPath(), WindowType.System);
         
                    confirmWin.setFirstText("%exit_game?%");
                    confirmWin.setActionButtonText("%yes_btn%");
                    confirmWin.setCancelButtonText("%no_btn%");
                    confirmWin.setActionDelegate(() =>
                    {
                        BaseBootManager.quit();
                    });
                });
            }

            myDebugMapButton = getChildByName<NIButtonMesh>("DebugMapButton");
            if (!GameSettings.DebugMode() && myDebugMapButton != null)
            {
                myDebugMapButton.setActive(false);    
            }


            // Whatever the debug setting, the debug map button ends up hidden whenever it exists,
            // because this check has no mode condition.
            if (myDebugMapButton != null)
            {
                myDebugMapButton.setActive(false);
            }

            myUserName = getChildByName<TextObjectTMP>("UserName");

            setUserNamePosition();

            // The name is read only when a player exists. An empty result hides the label instead
            // of showing blank text.
            string userName = GameContext.userProfile.hasCurrentPlayer() ? GameContext.userProfile.getActivePlayerName() : string.Empty;
            if (!string.IsNullOrEmpty(userName))
            {
                setUserName(userName);
            }
            else
            {
                myUserName.setActive(false);
            }

            myGameplayModeText = getChildByName<TextObjectTMP>("GameplayModeText");
            if (myGameplayModeText != null)
            {
                // Builds a key of the form "%<mode>_mode%". For example, a mode named "relax"
                // gives "%relax_mode%". A null gameMode() gives "%_mode%".
                myGameplayModeText.setText("%" + GameContext.gameMode()?.ToString() + "_mode%");
            }

            myChangeGameplayModeButton0 = getChildByName<NIButtonMesh>("ChangeGameplayModeButton0");
            if (myChangeGameplayModeButton0 != null)
            {
                myChangeGameplayModeButton0.addListener( (NIButtonBaseMesh b) => {
                    // Steps back with wraparound. With 3 wells, index 1 selects well 0, and index
                    // 0 (or any negative index) selects well 2.
                    int modeIndex = GameContext.getGameModeIndex();
                    if (modeIndex <= 0)
                    {
                        currentGamePlayMode = GameContext.getWellName(GameContext.getWellCount() - 1);
                    }
                    else
                    {
                        currentGamePlayMode = GameContext.getWellName(modeIndex - 1);
                    }

                    // The chosen well is applied first, then the label is refreshed with the same
                    // key form as setGameMode uses.
                    GameContext.setWell(currentGamePlayMode, true);
                    if (myGameplayModeText != null)
                    {
                        myGameplayModeText.setText("%" + currentGamePlayMode.String + "_mode%");
                    }
                });
            }

            myChangeGameplayModeButton1 = getChildByName<NIButtonMesh>("ChangeGameplayModeButton1");
            if (myChangeGameplayModeButton1 != null)
            {
                myChangeGameplayModeButton1.addListener((NIButtonBaseMesh b) =>
               {
                   int modeIndex = GameContext.getGameModeIndex();
                   // Steps forward with wraparound. With 3 wells, index 2 or higher selects well
                   // 0, and index 0 selects well 1.
                   if (modeIndex >= (GameContext.getWellCount() - 1))
                   {
                       currentGamePlayMode = GameContext.getWellName(0);
                   }
                   else
                   {
                       currentGamePlayMode = GameContext.getWellName(modeIndex + 1);
                   }

                   GameContext.setWell(currentGamePlayMode, true);
                   if (myGameplayModeText != null)
                   {
                       myGameplayModeText.setText("%" + currentGamePlayMode.String + "_mode%");
                   }
               });
            }
            NIButtonMesh playButton = getChildByName<NIButtonMesh>("PlayButton");
            
            if (playButton != null)
            {
                playButton.addListener( btn =>
                {
                    // A plain play clears extra mode and then disables every button on this
                    // window.
                    LogicHelper.setExtraMode(false);
                    setAllButtonsEnabled(false);
                });
                // Each tooltip is shown on hover-enter and hidden on hover-leave with
                // hidePopup(false). The enter callback is also recorded in
                // myHoverEnterDelegateList.
                ActionCallback showPlayGameTooltip = () => showGameplayModesTooltip("%play_button_desc%", playButton._sys_transform.position.z);
                playButton.addOnHoverEnterDelegate(showPlayGameTooltip);
                myHoverEnterDelegateList.Add(showPlayGameTooltip);
                playButton.addOnHoverLeaveDelegate(() => myGameplayModesTooltip.hidePopup(false));
            }
            myPlayButtonExtra = getChildByName<NIButtonMesh>("PlayButtonExtra");
            if (myPlayButtonExtra != null)
            {
                myPlayButtonExtra.addListener( btn =>
                {
                    // When extra mode is available, the click sets it, disables the buttons and
                    // fires GOTO_EXTRA_MAP_FROM_LOBBY. Otherwise the click only shows the lock
                    // description tooltip.
                    if (LogicHelper.isExtraModeAvailable())
                    {
                        LogicHelper.setExtraMode(true);
                        setAllButtonsEnabled(false);
                        GameContext.eventRouter.fireEvent(new ActionEvent("GOTO_EXTRA_MAP_FROM_LOBBY"));
                    }
                    else
                    {
                        showGameplayModesTooltip("%collector_lock_desc%", myPlayButtonExtra._sys_transform.position.z);
                    }
                });
                ActionCallback showPlayButtonExtraTooltip = () => showGameplayModesTooltip("%play_button_extra_desc%", myPlayButtonExtra._sys_transform.position.z);
                
                myPlayButtonExtra.addOnHoverEnterDelegate(showPlayButtonExtraTooltip);
                myHoverEnterDelegateList.Add(showPlayButtonExtraTooltip);
                myPlayButtonExtra.addOnHoverLeaveDelegate(() => myGameplayModesTooltip.hidePopup(false));
            }
            MeshAnimatorObject playModeHoverZone = getChildByName<MeshAnimatorObject>("GameplayModeHoverZone");
            if (playModeHoverZone != null)
            {
                // The key is built at hover time, so it follows the current mode. For example, a
                // mode named "relax" gives "%relax_mode_desc%".
                ActionCallback showGameplayModeTooltip = () => showGameplayModesTooltip("%" + GameContext.gameMode().String + "_mode_desc%", myPlayButtonExtra._sys_transform.position.z);
                playModeHoverZone.addOnHoverEnterDelegate(showGameplayModeTooltip);
                myHoverEnterDelegateList.Add(showGameplayModeTooltip);
                playModeHoverZone.addOnHoverLeaveDelegate(() => myGameplayModesTooltip.hidePopup(false));
            }

            if (GameContext.userProfile.hasCurrentPlayer())
            {
                LogicHelper.setTutorialsPermissions();
            }
            // Each call passes a tooltip description key and the well that the button selects.
            initPlayModeButton("NewbieModeButton", "%newbie_mode_desc%", RescueTeamStrings.str_newbie);
            initPlayModeButton("ExpertModeButton", "%expert_mode_desc%", RescueTeamStrings.str_expert);
            initPlayModeButton("RelaxModeButton", "%relax_mode_desc%", RescueTeamStrings.str_relax);


            // Only the first window to get here creates and initializes the shared popup. Later
            // windows keep the existing one.
            if (myGameplayModesTooltip == null)
            {
                myGameplayModesTooltip = createObject<LobbyInfoPopup>();
                myGameplayModesTooltip.initialize(GameConfig.MapInfoPopupShowTimeout(), GameConfig.MapInfoPopupHideTimeout(), 0.25f);
                GameContext.addObject(myGameplayModesTooltip);
            }
            // Hidden with hidePopup(true) at once, in case an earlier window left it visible.
            myGameplayModesTooltip.hidePopup(true);

            addDestroyHandler(() => 
            {
                myGameplayModesTooltip.hidePopup(true);
            });


            myWelcomeText = getChildByName<TextObjectTMP>("WelcomeText");
            if (myWelcomeText != null)
            {
                // The greeting stays hidden until a PlayerChangedEvent arrives. The destroy
                // handler cancels its hide job.
                myWelcomeText.setActive(false);
                addDestroyHandler(() => {
                    GameContext.jobProcessor.Cancel(myWelcomeTextHideJob);
                });
            }
        }

        /// <summary>
        /// Reads "gameplayMode" from the profile and falls back to well 0 on null or empty. It
        /// updates the label, then applies the well with setWell.
        /// </summary>
        public void setGameMode()
        {
            currentGamePlayMode = GameContext.userProfile.getStringValue("gameplayMode");
            if (Str.isNullOrEmpty(currentGamePlayMode))
            {
                currentGamePlayMode = GameContext.getWellName(0);
            }
            if (myGameplayModeText != null)
            {
                myGameplayModeText.setText("%" + currentGamePlayMode.String + "_mode%");
            }
            GameContext.setWell(currentGamePlayMode, true);
        }

        /// <summary>
        /// Resets the locker to visible, scale 1 and full alpha. It then stays visible if extra
        /// mode is unavailable or an unlock is pending. It is hidden if the unlock was already
        /// shown for this mode, or if debug and cheat modes are both on. Otherwise the one-time
        /// unlock sequence starts.
        /// </summary>
        private void setupExtraMapLock()
        {
            if (myPlayButtonExtraLocker != null)
            {
                myPlayButtonExtraLocker.setActive(true);
                myPlayButtonExtraLocker.transform.localScale = new Vector3(1f, 1f, 1f);
                myPlayButtonExtraLocker.setAlpha(1f);

                if (LogicHelper.isExtraModeAvailable())
                {
                    // The flag key is per mode, for example "relax_EXTRA_UNLOCKING_SHOWN", so the
                    // unlock plays once for each mode.
                    if (!GameContext.userProfile.hasFlagValue(GameContext.gameMode()?.ToString() + "_EXTRA_UNLOCKING_SHOWN"))
                    {
                        if (!(GameSettings.DebugMode() && GameSettings.CheatMode()))
                        {
                            if (myFogScreen == null)
                            {
                                // The fog is opened with its FogSprite hidden. It is destroyed
                                // when the fade completes.
                                myFogScreen = GameContext.windowManager.openWindow<FogScreen>(Str.create("Data/Windows/FogScreen"), WindowType.Popup);
                                BaseObject fogSprite = myFogScreen.getChildByName<BaseObject>("FogSprite");
                                if (fogSprite != null)
                                    fogSprite.setActive(false);
                                
                                isShowingLockAnimation = true;
                                // Runs when the congratulation window closes. It rewinds and
                                // starts both tweens, then saves the shown flag.
                                ActionCallback unlockPlayButtonExtraAction = () =>
                                {
                                    if (myExtraUnlockingTween1 == null)
                                    {
                                        myExtraUnlockingTween1 = TweenFactory.BuildAlphableFadeTween(myPlayButtonExtraLocker, false, 1f, 0f, removeLockerTweensDuration, null);
                                        // When the fade completes, tooltips are allowed again, the
                                        // fog is destroyed, the locker is hidden, the extra button
                                        // starts pulsing and the scale tween is stopped.
                                        myExtraUnlockingTween1.SetCallback
                                        (() =>
                                        {
                                            isShowingLockAnimation = false;
                                            myFogScreen.destroy();
                                            myFogScreen = null;

                                            myPlayButtonExtraLocker.setActive(false);
                                            
                                            if (myPlayButtonExtra != null)
                                            {
                                                MeshAnimator playButtonExtraMeshAnimator = myPlayButtonExtra.myMeshAnimator;
                                                // The pulse tween is stopped and destroyed through
                                                // the extra button's destroy handler, but only if
                                                // its mesh animator is still alive.
                                                ITweener tween = TweenFactory.BuildEffectPulseSequence(playButtonExtraMeshAnimator, false);
                                                TweenManager.addTween(tween);
                                                
                                                myPlayButtonExtra.addDestroyHandler(() =>
                                                {
                                                    if(playButtonExtraMeshAnimator.isAlive())
                                                    {
                                                        tween.Stop(false);
                                                        tween.destroy();
                                                    }
                                                });
                                            }
                                            
                                            if (myExtraUnlockingTween2 != null)
                                            {
                                                TweenManager.removeTween(myExtraUnlockingTween2);
                                                myExtraUnlockingTween2.Stop(false);
                                                myExtraUnlockingTween2.destroy();
                                                myExtraUnlockingTween2 = null;
                                            }
                                        });
                                        
                                        // Registered once, because this block runs only while the
                                        // field is null.
                                        addDestroyHandler(() =>
                                        {
                                            if (myExtraUnlockingTween1 != null)
                                            {
                                                TweenManager.removeTween(myExtraUnlockingTween1);
                                                myExtraUnlockingTween1.destroy();
                                            }
                                        });
                                    }
                                    // Rewinding before re-adding makes a reused tween start again
                                    // from alpha 1 or scale 1.
                                    myExtraUnlockingTween1.Rewind();
                                    TweenManager.addTween(myExtraUnlockingTween1);

                                    if (myExtraUnlockingTween2 == null)
                                    {
                                        myExtraUnlockingTween2 = TweenFactory.BuildTransformRangeTween(myPlayButtonExtraLocker.transform, 1f, 1.3f, false, removeLockerTweensDuration);
                                        
                                        addDestroyHandler(() =>
                                        {
                                            if (myExtraUnlockingTween2 != null)
                                            {
                                                TweenManager.removeTween(myExtraUnlockingTween2);
                                                myExtraUnlockingTween2.destroy();
                                                myExtraUnlockingTween2 = null;
                                            }
                                        });
                                    }
                                    myExtraUnlockingTween2.Rewind();
                                    TweenManager.addTween(myExtraUnlockingTween2);
                                    // The flag is saved when the animation starts, not when it
                                    // ends. Closing the window mid-animation therefore does not
                                    // replay the unlock.
                                    GameContext.userProfile.putBoolValue(GameContext.gameMode()?.ToString() + "_EXTRA_UNLOCKING_SHOWN", true);
                                    GameContext.userProfile.save(false);
                                };
                                AnyClickWindow showSecondTutorialBonusGratz = GameContext.windowManager.openWindow<AnyClickWindow>
                                    (Str.create("Data/Windows/LikeTutorialBox"), WindowType.System);
                                showSecondTutorialBonusGratz.setText("%tutorial_bonus_1%");
                                // The unlock action runs only once this window closes, so the
                                // locker stays fully shown until then.
                                showSecondTutorialBonusGratz.myClosedDelegate = unlockPlayButtonExtraAction;
                            }
                            // Returning here skips the hide below, so the locker stays visible
                            // while a sequence is pending or running.
                            return;
                        }
                    }
                    myPlayButtonExtraLocker.setActive(false);
                }
            }
        }

        /// <summary>
        /// Applies the flag to every NIButtonMesh child that forEachChildren visits, including the
        /// arrow and play-mode buttons.
        /// </summary>
        private void setAllButtonsEnabled(bool isEnabled)
        {
            forEachChildren<NIButtonMesh>((child) => {
                ((NIButtonMesh)child).setEnabled(isEnabled);
                return true;
            });
        }

        /// <summary>
        /// Инициализация кнопок выбора одного из трёх режимов игры
        /// </summary>
        private void initPlayModeButton(string buttonName, string buttonText, Str gameplayMode)
        {
            // buttonText is a localization key for the hover tooltip, not the button label. A
            // missing button is skipped and not added to myPlayModeButtonList.
            NIButtonMesh button = getChildByName<NIButtonMesh>(buttonName);
            if (button != null)
            {
                button.addListener(btn =>
                {
                    // One click selects that mode's well, then disables every play-mode button on
                    // this window.
                    GameContext.setWell(gameplayMode, true);
                    
                    lockAllPlayModeButtons();
                });

                ActionCallback showTooltip = () => showGameplayModesTooltip(buttonText, button._sys_transform.position.z);

                button.addOnHoverEnterDelegate(showTooltip);
                myHoverEnterDelegateList.Add(showTooltip);
                
                button.addOnHoverLeaveDelegate(() => myGameplayModesTooltip.hidePopup(false));
                
                myPlayModeButtonList.Add(button);
            }
        }

        /// <summary>
        /// Shows nothing while the lock animation runs. Otherwise it hides the popup immediately,
        /// sets the text, and shows it at the fixed point (2.4, 2.3, -1) with argument 100.
        /// </summary>
        private void showGameplayModesTooltip(string text, float z)
        {
            if (isShowingLockAnimation)
            {
                return;
            }

            myGameplayModesTooltip.hidePopup(true);
            myGameplayModesTooltip.setTexts(text);
            myGameplayModesTooltip.showPopup(new Vector3(2.4f, 2.3f, -1f), 100);
        }

        /// <summary>
        /// For each button in myPlayModeButtonList, removes the hover-enter delegate stored at the
        /// same index in myHoverEnterDelegateList, then disables the button.
        /// </summary>
        private void lockAllPlayModeButtons()
        {
            for (int i = 0; i < myPlayModeButtonList.Count; i++)
            {
                myPlayModeButtonList[i].removeOnHoverEnterDelegate(myHoverEnterDelegateList[i]);
                myPlayModeButtonList[i].setEnabled(false);
            }
        }

        public void setUserName(string name)
        {
            // Uses setTextAsIs, unlike the "%key%" texts elsewhere in this window.
            myUserName.setTextAsIs(name);
        }

        /// <summary>
        /// Places the name at maxX - 2.16 on 4:3 or narrower screens and at maxX - 2.6 otherwise,
        /// rounded to 2 digits, keeping y and z. For example, maxX 6.667 on a wide screen gives
        /// 4.067, which rounds to 4.07.
        /// </summary>
        public void setUserNamePosition()
        {
            if (myUserName != null)
            {
                Vector3 oldPosition = myUserName.transform.localPosition;
                if (CameraUtils.isCurrentAspect_4x3_OrLess())
                {
                    myUserName.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(CameraUtils.getMaxX() - 2.16f, 2), oldPosition.y, oldPosition.z);
                }
                else
                {
                    myUserName.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(CameraUtils.getMaxX() - 2.6f, 2), oldPosition.y, oldPosition.z);
                }
            }
        }

        protected override void onChangeScreenSize(GameEventOne evt)
        {
            base.onChangeScreenSize(evt);
            // Recomputes the name position, because getMaxX changes with the screen size.
            setUserNamePosition();
        }
    }
}
