/*
 * Builds and runs the in-level HUD. onCreated creates the status, tasks, craft and boosters
 * panels, the tiled border and the hidden menu and info popups, and initialize() then fills them
 * for the current level and registers gameplay listeners. Worker-count events drive one head-icon
 * tooltip per role, placed above that role's worker base. Booster events light a booster slot and
 * run a tween that drains its progress bar over the booster's duration. On level unload every
 * subscription, gameplay listener and tween is dropped, tooltips are hidden and boosters reset,
 * and the next LevelLoadedEvent re-arms booster handling. showUI and showBorder switch visibility,
 * and screen-size changes re-anchor the side panels to the camera edges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EditorEvents2;
using EditorEvents;
using Editor;
using Audio;
using Tweening;
using Collections;
using App;
using UnityEngine;
using ni.ui;
using ni.game.logic;
using ni.game.based;
using ni.events;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using ni.game.gameresources;
using ni.game.gameresources.events;
using ni.game.logic.features;
using ni.ui.borders;
using ni.game.logic.workqueue;
using ni.game.based.ui;
using ni.camera;

namespace rescueteam.ui
{
    /// <summary>
    /// onCreated must run before initialize(), because initialize uses myGameplayListeners and
    /// myBoosterManager, which onCreated creates.
    /// </summary>
    public class LevelMainUIWindow : UIWindowBase
    {
        private LevelStatusPanel myLevelStatusPanel;
        private LevelTasksPanel myLevelTasksPanel;
        private RescueTeamBoosterManager myBoosterManager;
        private LevelCraftPanel myLevelCraftPanel;
        /// <summary>
        /// A second LevelCraftPanel built from the same layout file as the craft panel; its slots
        /// are keyed by the bonus names returned from getIconByBoosterName.
        /// </summary>
        private LevelCraftPanel myLevelBoostersPanel;
        private LevelMenuPopup myLevelMenuPopup;
        /// <summary>
        /// Public so that LevelMenuPopup's button handlers can reach it through
        /// RescueTeamBootManager.myLevelMainUIWindow.
        /// </summary>
        public RescueTeamLevelInfoPopup RescueTeamLevelInfoPopup;
        
        /// <summary>
        /// Visibility requested through showUI; toggleShowUI flips it.
        /// </summary>
        private bool myShowUI = true;
        /// <summary>
        /// Requested border visibility; the border is shown only when this and myIsBorderEnabled
        /// are both true.
        /// </summary>
        private bool myShowBorder = true;
        
        private RescueTeamLevel myLevelObject;
        
        private BorderTiled myLevelBorder;
        private bool myIsBorderEnabled;
        
        /// <summary>
        /// Mesh names for the head icons, picked per role by getIconNameByActorRole.
        /// </summary>
        private static readonly Str str_baseheadico1 = Str.create("baseheadico1");
        private static readonly Str str_baseheadico2 = Str.create("baseheadico2");
        private static readonly Str str_baseheadico3 = Str.create("baseheadico3");
        private static readonly Str str_baseheadico4 = Str.create("baseheadico4");
        private static readonly Str str_baseheadico5 = Str.create("baseheadico5");
        private static readonly Str str_baseheadico6 = Str.create("baseheadico6");
        private static readonly Str str_baseheadico7 = Str.create("baseheadico7");
        private static readonly Str str_baseheadico8 = Str.create("baseheadico8");
        
        /// <summary>
        /// One tooltip per role, created on first use and kept across levels. A position of
        /// Vector3.zero marks one that has not been placed yet.
        /// </summary>
        private KeyValueMap<Str, WorkerIconsTooltip> myActorHeadTooltipsMap = new KeyValueMap<Str, WorkerIconsTooltip>();
        
        /// <summary>
        /// Only WorkersAmountAtBaseChangedEvent roles in this array get a tooltip; events for any
        /// other role are ignored.
        /// </summary>
        private Str[] actorHeadsRoles = {
            SystemStrings.str_worker,
            RescueTeamStrings.str_fireman,
            RescueTeamStrings.str_gooddog,
            RescueTeamStrings.str_policeman,
            RescueTeamStrings.str_medic,
            RescueTeamStrings.str_agent,
            RescueTeamStrings.str_boat,
            RescueTeamStrings.str_bulldozer,
            RescueTeamStrings.str_cranemachine,
        };
        
        /// <summary>
        /// Holders returned by eventRouter.registerListener. They live outside listenEvents, so
        /// unlistenAllEvents does not remove them; listenLevelUnLoadedEvent unlistens them and
        /// clears the list.
        /// </summary>
        private List<IListenerHolder> myGameplayListeners;
        
        /// <summary>
        /// One tween per booster icon. A booster that starts again rewinds and re-adds its stored
        /// tween instead of building a new one.
        /// </summary>
        private KeyValueMap<Str, ITweener> myBoostersProgressTweens = new KeyValueMap<Str, ITweener>();
        
        /// <summary>
        /// Every tween in this list is taken out of TweenManager on level unload.
        /// </summary>
        private List<ITweener> myGameplayTweens;
        
        private static readonly Str str_LevelStatusPanelPath = Str.create("Data/Windows/LevelStatusPanel");
        private static readonly Str str_LevelTasksPanelPath = Str.create("Data/Windows/LevelTasksPanel");
        
        private static readonly Str str_LevelCraftPanelPath = Str.create("Data/Windows/LevelCraftPanel");
        
        private const float myGodBoxY0 = 3f;
        private const float myGodBoxYStep = -1.3f;

        /// <summary>
        /// Runs per level after onCreated. The level object comes from an as-cast, so if it is null
        /// or not a RescueTeamLevel, the level name, the tasks panel and the boosters are skipped.
        /// </summary>
        public void initialize()
        {
            myLevelObject = LevelObject.getLevelObject() as RescueTeamLevel;
            
            if (myLevelStatusPanel != null)
            {
                myLevelStatusPanel.initialize();
                if (myLevelObject != null) myLevelStatusPanel.setLevelNumberText(myLevelObject.getLevelName());
                myLevelStatusPanel.setPosition();
            }
            
            setLevelCraftPanelPosition();
            setLevelBoostersPanelPosition();
            setupLevelBorder();
            
            if (myLevelObject != null && myLevelTasksPanel != null)
            {
                myLevelTasksPanel.initialize();
                myLevelTasksPanel.setPosition();
                // The booster manager needs the level before initBoosters can set up its boosters.
                myBoosterManager.setRescueTeamLevel(myLevelObject);
                myBoosterManager.initBoosters();
            }
            
            myGameplayListeners.Add(GameContext.eventRouter.registerListener(
                delegate(WorkersAmountAtBaseChangedEvent evt)
                {
                    if (actorHeadsRoles.Contains(evt.ROLE))
                    {
                        Str role = evt.ROLE;
            
                        WorkerIconsTooltip tooltip = getOrCreateWorkerIconsTooltip(role);
                        
                        Vector3 position = tooltip.transform.position;
                        
                        // An unplaced tooltip is positioned from the first worker base of its
                        // role. Later events for that role only update the icon count and reuse
                        // the stored position.
                        if (position == Vector3.zero)
                        {
                            List<WorkerBaseFeature> workerBaseFeatures = UnitWorkQueue.getWorkerBases(role);
                            
                            if (workerBaseFeatures != null && workerBaseFeatures.Count > 0)
                            {
                                // A self-based base takes its position from the creator entity
                                // stored in its blackboard; if there is no creator, position stays
                                // zero. Any other base uses its own transform.
                                if (workerBaseFeatures[0].mySelfBased)
                                {
                                    App.Entity worldPositionPaw = (App.Entity)EntityUtils.getObjectFromBlackboard(workerBaseFeatures[0].myWorkerBaseEntity, SystemStrings.str_creator);
                                    if (worldPositionPaw != null)
                                    {
                                        position = worldPositionPaw.GetComponent<ObjectTransform>(ObjectTransform.index).GetPosition3D();
                                    }
                                }
                                else
                                {
                                    position = workerBaseFeatures[0].myWorkerBaseEntity.GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject().transform.position;
                                }
                                
                            }
                            
                            setWorkerIconsTooltipPosition(tooltip, position);
                        }
                        
                        tooltip.setIconsCount(evt.AMOUNT);
                        // The tooltip is shown only with a nonzero position. For example, the
                        // first event for a role with no worker base leaves position zero and the
                        // tooltip inactive.
                        tooltip.setActive((position == Vector3.zero) ? false : true);
                    }
                }));
            
            // On a gameplay pause the border reloads its resources.
            myGameplayListeners.Add(GameContext.eventRouter.registerListener(
                delegate(GameplayPauseEvent evt)
                {
                    myLevelBorder.updateBorderResources();
                }));
        }
        
        /// <summary>
        /// Returns the cached tooltip for a role, or creates one with the role's icon mesh and
        /// caches it.
        /// </summary>
        private WorkerIconsTooltip getOrCreateWorkerIconsTooltip(Str role)
        {
            WorkerIconsTooltip tooltip = myActorHeadTooltipsMap.get(role);
            
            if (tooltip == null)
            {
                tooltip = WorkerIconsTooltip.create();
                tooltip.setDefaultMeshName(getIconNameByActorRole(role));
                myActorHeadTooltipsMap.set(role, tooltip);
            }
            
            return tooltip;
        }
        
        /// <summary>
        /// Keeps x, lifts y by 0.58 and replaces z with ObjectTransform.ComputeDepth(30, 0f) + 750,
        /// so every tooltip sits at the same depth whatever the base's z is.
        /// </summary>
        private void setWorkerIconsTooltipPosition(WorkerIconsTooltip tooltip, Vector3 position)
        {
            LevelObject.getLevelObject();
            
            float z = ObjectTransform.ComputeDepth(30, 0f) + 750f;
            tooltip.transform.position = new Vector3(position.x, position.y + 0.58f, z);
        }
        
        /// <summary>
        /// Mapping is not in numeric order: the dog gets icon 5, the policeman 3 and the agent 8.
        /// Any other role, including boat, bulldozer and crane machine, falls through to icon 7.
        /// </summary>
        private Str getIconNameByActorRole(Str role)
        {
            if (role == SystemStrings.str_worker)
            {
                return str_baseheadico1;
                
            }
            else if (role == RescueTeamStrings.str_fireman)
            {
                return str_baseheadico2;
                
            }
            else if (role == RescueTeamStrings.str_gooddog)
            {
                return str_baseheadico5;
            }
            else if (role == RescueTeamStrings.str_policeman)
            {
                return str_baseheadico3;
                
            }
            else if (role == RescueTeamStrings.str_medic)
            {
                return str_baseheadico4;
                
            }
            else if (role == RescueTeamStrings.str_agent)
            {
                return str_baseheadico8;
                
            }
            else
            {
                return str_baseheadico7;
            }
        }

        /// <summary>
        /// Builds the child controls once per window. The tasks panel must exist before the booster
        /// manager is initialized with it, and the listener and tween lists must exist before
        /// initListeners or initialize add to them.
        /// </summary>
        protected override void onCreated()
        {
            base.onCreated();
            
            myLevelStatusPanel = GameContext.windowManager.createAsControl<LevelStatusPanel>("LevelStatusPanel");
            myLevelStatusPanel.loadFromFile(str_LevelStatusPanelPath);
            addChild(myLevelStatusPanel, Vector3.zero, false);
            
            myLevelTasksPanel = GameContext.windowManager.createAsControl<LevelTasksPanel>("LevelTasksPanel");
            myLevelTasksPanel.loadFromFile(str_LevelTasksPanelPath);
            addChild(myLevelTasksPanel, Vector3.zero, false);
            myBoosterManager = new RescueTeamBoosterManager();
            myBoosterManager.initialize(myLevelTasksPanel);
            
            myLevelCraftPanel = GameContext.windowManager.createAsControl<LevelCraftPanel>("LevelCraftPanel");
            myLevelCraftPanel.loadFromFile(str_LevelCraftPanelPath);
            myLevelCraftPanel.isHoverableIcons = true;
            addChild(myLevelCraftPanel, Vector3.zero, false);
            myLevelCraftPanel.initialize();
            
            myLevelBoostersPanel = GameContext.windowManager.createAsControl<LevelCraftPanel>("LevelBoostersPanel");
            myLevelBoostersPanel.loadFromFile(str_LevelCraftPanelPath);
            myLevelBoostersPanel.isHoverableIcons = true;
            addChild(myLevelBoostersPanel, Vector3.zero, false);
            
            myLevelBorder = BaseObject.createObject<BorderTiled>(null, false);
            myLevelBorder.name = "LevelBorder";
            addChild(myLevelBorder, Vector3.zero, false);
            
            // The border gets its tile, top and bottom resource names from GameSettings.
            myLevelBorder.initialize(GameSettings.BorderResName, GameSettings.BorderTopUpResName, GameSettings.BorderBottomUpResName);
            
            myLevelMenuPopup = GameContext.windowManager.openWindow<LevelMenuPopup>(
                Str.create("Data/Windows/LevelMenuPopup"),
                WindowType.HUD,
                null,
                false);
            // The menu popup is opened as a HUD window, hidden at once, and registered with
            // GameContext; LevelMenuPopup shows it itself when a FeaturesMenuEvent arrives.
            myLevelMenuPopup.hideNow();
            GameContext.addObject(myLevelMenuPopup);
            
            RescueTeamLevelInfoPopup = BaseObject.createObject<RescueTeamLevelInfoPopup>(null, true);
            RescueTeamLevelInfoPopup.hideNow();
            GameContext.addObject(RescueTeamLevelInfoPopup);
            
            myGameplayListeners = new List<IListenerHolder>();
            myGameplayTweens = new List<ITweener>();
            
            // In editor mode booster events are not handled until a later LevelLoadedEvent outside
            // editor mode.
            if (!GameContext.isEditorMode())
            {
                initListeners();
            }
            
            // Starts the unload cycle: each unload clears all subscriptions and then restores this
            // one.
            listenEvents<LevelUnLoadedEvent>(delegate(LevelUnLoadedEvent evt)
            {
                listenLevelUnLoadedEvent();
            });
            
            // Pre-grows the pool of unit-work progress bars by 10 controls.
            ProgressBarControl.growPool(10, SystemStrings.str_unitWorkProgressBarControl);
        }
        
        /// <summary>
        /// unlistenAllEvents drops every listenEvents subscription, including BoosterEvent and this
        /// handler. So the handler subscribes itself again, adds LevelLoadedEvent to re-run
        /// initListeners for the next level, and adds GameEventOne for screen-size changes.
        /// </summary>
        private void listenLevelUnLoadedEvent()
        {
            unlistenAllEvents();
            
            listenEvents<LevelUnLoadedEvent>(delegate(LevelUnLoadedEvent evt)
            {
                listenLevelUnLoadedEvent();
            });
            
            listenEvents<LevelLoadedEvent>(delegate(LevelLoadedEvent evt)
            {
                if (!GameContext.isEditorMode())
                {
                    initListeners();
                }
            });
            
            listenEvents<GameEventOne>(delegate(GameEventOne evt)
            {
                onChangeScreenSize(evt);
            });
            
            int i;
            // Null holders are skipped; all the others are unlistened before the list is cleared.
            for (i = 0; i < myGameplayListeners.Count; i++)
            {
                if (myGameplayListeners[i] != null)
                {
                    myGameplayListeners[i].unlisten();
                }
            }
            
            myGameplayListeners.Clear();
            
            for (i = 0; i < myGameplayTweens.Count; i++)
            {
                if (myGameplayTweens[i] != null)
                {
                    TweenManager.removeTween(myGameplayTweens[i]);
                }
            }
            
            myGameplayTweens.Clear();
            
            // The tooltips stay in the map, but they are hidden and moved back to zero so the next
            // level positions them again.
            foreach (KeyValueMap<Str, WorkerIconsTooltip>.MapEntry kvp in myActorHeadTooltipsMap)
            {
                kvp.Value.hideNow();
                kvp.Value.transform.position = Vector3.zero;
            }
            
            // Clears booster slots and manager state so the next level starts with no booster
            // active.
            myLevelBoostersPanel.reset();
            myBoosterManager.resetBoosters();
        }
        
        /// <summary>
        /// Handles BoosterEvent for the boosters panel. A start sets the slot value to 1, runs the
        /// slot's progress tween and shows its bar. A stop sets the value to 0 and removes the
        /// tween.
        /// </summary>
        private void initListeners()
        {
            if (myLevelBoostersPanel != null)
            {
                listenEvents<BoosterEvent>(delegate(BoosterEvent evt)
                {
                    Str boosterName = evt.boosterName;
                    Str boosterIcon = getIconByBoosterName(boosterName);
                    
                    if (evt.isStarted)
                    {
                        myLevelBoostersPanel.setSpecialResourceComponentValue(boosterIcon, 1);
                        
                        if (myBoostersProgressTweens.containsKey(boosterIcon))
                        {
                            ITweener tween = myBoostersProgressTweens.get(boosterIcon);
                            tween.Rewind();
                            TweenManager.addTween(tween);
                        }
                        else
                        {
                            // The duration is read as an int from "<booster>.duration" and
                            // integer-divided by 1000 before the float cast, so 12500 gives 12,
                            // not 12.5. The callback writes each tweened value, started with
                            // arguments 1f and 0f, into the slot's progress bar.
                            ITweener valueBoosterTween = new FloatTween((float)(GameContext.logicManager.getVariableValueAsInt(Str.create(boosterName.String + ".duration")) / 1000), 1f, 0f, EaseFunctions2.Linear, delegate(object value)
                            {
                                myLevelBoostersPanel.setSpecialResourceComponentProgressBarValue(boosterIcon, (float)value);
                            }, true);
                            TweenManager.addTween(valueBoosterTween);
                            myBoostersProgressTweens.set(boosterIcon, valueBoosterTween);
                        }
                        
                        myLevelBoostersPanel.setSpecialResourceComponentProgressBarVisible(boosterIcon, true);
                    }
                    else
                    {
                        myLevelBoostersPanel.setSpecialResourceComponentValue(boosterIcon, 0);
                        // The progress bar's visibility is not changed here; only the value and
                        // the tween are.
                        TweenManager.removeTween(myBoostersProgressTweens.get(boosterIcon));
                    }
                });
                
                myLevelBoostersPanel.createVerySpecialResourcesAmountUpdaters();
            }
        }
        
        /// <summary>
        /// Maps booster variable names to the bonus icon keys of the boosters panel. Any unknown
        /// name gives Str.Empty.
        /// </summary>
        private Str getIconByBoosterName(Str boosterName)
        {
            switch (boosterName.String)
            {
                case "booster.vehicle":
                    return RescueTeamStrings.str_bonus0;
                    
                case "booster.production.speed.bone":
                    return RescueTeamStrings.str_bonus1;
                    
                case "booster.helicopter":
                    return RescueTeamStrings.str_bonus2;
                    
                case "booster.production.speed.fuel":
                    return RescueTeamStrings.str_bonus3;
                    
                case "booster.boat":
                    return RescueTeamStrings.str_bonus4;
                    
                case "booster.worker.speed":
                    return RescueTeamStrings.str_bonus5;
                    
                case "booster.production.speed.food":
                    return RescueTeamStrings.str_bonus6;
                    
                case "booster.production.speed.money":
                    return RescueTeamStrings.str_bonus7;
                    
                case "booster.production.speed.wood":
                    return RescueTeamStrings.str_bonus8;
                    
                case "booster.gather":
                    return RescueTeamStrings.str_bonus9;
                    
                default:
                    return Str.Empty;
            }
        }
        
        public void toggleShowUI()
        {
            showUI(!myShowUI);
        }
        
        /// <summary>
        /// Sets all four panels and the window itself together, and adds the window to or removes
        /// it from the HUD. Hiding also hides the level info popup.
        /// </summary>
        public void showUI(bool isShow)
        {
            myShowUI = isShow;
            
            if (myLevelStatusPanel != null)
            {
                myLevelStatusPanel.setActive(myShowUI);
            }
            
            if (myLevelTasksPanel != null)
            {
                myLevelTasksPanel.setActive(myShowUI);
            }
            
            if (myLevelCraftPanel != null)
            {
                myLevelCraftPanel.setActive(myShowUI);
            }
            
            if (myLevelBoostersPanel != null)
            {
                myLevelBoostersPanel.setActive(myShowUI);
            }

            if (isShow)
            {
                GameContext.windowManager.addWindow(this, WindowType.HUD);
            }
            else
            {
                RescueTeamLevelInfoPopup.hidePopup(true, -1);
                GameContext.windowManager.removeWindow(this);
            }

            // showBorder(isShow) overwrites myShowBorder, so showing the UI again also brings back
            // a border that toggleShowBorder had turned off.
            showBorder(isShow);
            setActive(isShow);
        }
        
        public void toggleShowBorder()
        {
            showBorder(!myShowBorder);
        }
        
        /// <summary>
        /// Stores the request, then shows the border only if the border is also enabled.
        /// </summary>
        public void showBorder(bool isShow)
        {
            myShowBorder = isShow;
            if (myLevelBorder != null)
            {
                if (myShowBorder && myIsBorderEnabled)
                {
                    myLevelBorder.show();
                }
                else
                {
                    myLevelBorder.hide();
                }
            }
        }
        
        private void setLevelCraftPanelPosition()
        {
            if (myLevelCraftPanel != null)
            {
                Vector3 pos = myLevelCraftPanel.gameObject.transform.localPosition;
                // Anchors the craft panel at the camera's right edge (CameraUtils.getMaxX) with y
                // 0, keeping its own z.
                myLevelCraftPanel.gameObject.transform.localPosition = new Vector3(
                    CameraUtils.getMaxX(), 0f, pos.z);
            }
        }
        
        private void setLevelBoostersPanelPosition()
        {
            if (myLevelBoostersPanel != null)
            {
                Vector3 pos = myLevelBoostersPanel.gameObject.transform.localPosition;
                // Anchors the boosters panel 1.12 units inside the camera's left edge with y 0,
                // keeping its own z.
                myLevelBoostersPanel.gameObject.transform.localPosition = new Vector3(CameraUtils.getMinX() + 1.12f, 0f, pos.z);
            }
        }
        
        /// <summary>
        /// Sets myIsBorderEnabled to true, then shows the border and refreshes its resources. It
        /// does not check myShowBorder, and it runs from initialize and on every screen-size
        /// change.
        /// </summary>
        private void setupLevelBorder()
        {
            if (myLevelBorder != null)
            {
                myIsBorderEnabled = true;
                if (myIsBorderEnabled)
                {
                    myLevelBorder.show();
                    myLevelBorder.updateBorderResources();
                }
                else
                {
                    myLevelBorder.hide();
                }
            }
        }
        
        protected override void onChangeScreenSize (GameEventOne evt)
        {
            // Runs only while the window is alive and active in the hierarchy; otherwise the
            // layout stays as it is until the next size change.
            if (isAlive() && isActiveDeeply())
            {
                base.onChangeScreenSize(evt);
                setLevelCraftPanelPosition();
                setLevelBoostersPanelPosition();
                setupLevelBorder();
            }
        }
        
        public void hideAllPopups()
        {
        }
    }
}
