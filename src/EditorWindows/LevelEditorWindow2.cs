/*
 * Sets up and coordinates the level editor's floating windows. These are the main panel, the
 * properties, layers and globals windows that take turns as the main panel's additional window,
 * the rendering and fog-of-war windows, and an object info tooltip. They live in static fields,
 * are created once and registered as persistent objects. Later editor windows reuse them and only
 * point the main panel back at themselves. Window visibility and the last additional window type
 * are kept in LevelEditorConfig, read back in onCreated and RefreshPanels. Each frame the window
 * pans the level while space and the left button are held, and left clicks with a control key
 * create entities of the type picked in the main panel.
 */
using UnityEngine;
using System;

using ni.ui;
using ni.leveleditor;
using ni.game.based;
using ni.utils;
using ni.utils.str;
using ni.camera;

using Tweening;
using App;
using Audio;
using Editor;
using EditorEvents;
using EditorEvents2;

/**
* @brief Main Editor Window.
**/
namespace EditorWindows
{
    public class LevelEditorWindow2 : UIWindowBase
    {
        /// <summary>
        /// Static and shared by every instance. Its button listeners are added only by the instance
        /// that created it, and they touch no instance field, so they keep working for later
        /// windows.
        /// </summary>
        public static EditorMainPanel myMainPanel;

        /// <summary>
        /// Set only by SetAdditionalWindowType; getAdditionalWindow and the update methods read it.
        /// </summary>
        private AdditionalWindowType myCurrentAdditionalWindowType;

        private static ObjectInfoPopup myObjectInfoPopup;
        private static PropertiesWindow myPropertiesWindow;
        private static RenderingWindow myRenderingWindow;
        private static FowWindow myFOWWindow;
        private static LayerWindow myLayersWindow;
        private static global::LevelEditor.Properties.PropertiesWindow myGlobalsWindow;
        /// <summary>
        /// World-space mouse point from the previous frame of a level drag, used to get each
        /// frame's move.
        /// </summary>
        private Vector2 myPrevMousePoint;
        /// <summary>
        /// False on the first frame of a drag, so that frame only records the mouse point and
        /// leaves the level where it is.
        /// </summary>
        private bool myWasMovingLevel;

        /// <summary>
        /// Pending delayed show of the info popup. It is cancelled and replaced on each new
        /// ShowObjectInfo call, so only the latest one fires.
        /// </summary>
        private ScheduledJob myShowObjectInfoPopupJob;

        protected override void onCreated()
        {
            base.onCreated();

            // Captured before the panel may be created, so the button listeners below are attached
            // once per panel and not on every new editor window.
            bool isNewMainPanel = myMainPanel == null;
            if (myMainPanel == null)
            {
                // Opened as a non-modal system-top window and made persistent, so it outlives this
                // window.
                myMainPanel = GameContext.windowManager.openWindow<EditorMainPanel>(Str.create("Data/Windows/EditorMainPanel"), WindowType.SystemTopNoModal, null, false);
                GameContext.addPersistentObject(myMainPanel);
                myMainPanel.setEditorLevelWindow(this);
                myMainPanel.fillAdditionalWindowSelector();
            }

            // Repeated for a reused panel so it always refers to the newest editor window.
            myMainPanel.setEditorLevelWindow(this);
            myMainPanel.showNow();
            
            if(myPropertiesWindow == null)
            {
                myPropertiesWindow = GameContext.windowManager.openWindow<PropertiesWindow>(Str.create("Data/Windows/EditorPropertiesWindow"), WindowType.SystemTopNoModal, null, false);
                GameContext.addPersistentObject(myPropertiesWindow);
            }
            // Properties, layers and globals start hidden. Which of them the main panel uses is
            // chosen below from config, while rendering and FOW restore their saved on/off state.
            myPropertiesWindow.hideNow();
            
            if(myRenderingWindow == null)
            {
                myRenderingWindow = GameContext.windowManager.openWindow<RenderingWindow>(Str.create("Data/Windows/EditorRenderingWindow"), WindowType.SystemTopNoModal, null, false);
                GameContext.addPersistentObject(myRenderingWindow);
            }
            myRenderingWindow.setActive(LevelEditorConfig.GetBool("ShowRenderingWindow", false));
            
            if(myFOWWindow == null)
            {
                myFOWWindow = GameContext.windowManager.openWindow<FowWindow>(Str.create("Data/Windows/EditorFOWWindow"), WindowType.SystemTopNoModal, null, false);
                GameContext.addPersistentObject(myFOWWindow);
            }
            myFOWWindow.setActive(LevelEditorConfig.GetBool("ShowFOWWindow", false));

            if(myLayersWindow == null)
            {
                myLayersWindow = GameContext.windowManager.openWindow<LayerWindow>(Str.create("Data/Windows/EditorLayersWindow"), WindowType.SystemTopNoModal, null, false);
                GameContext.addPersistentObject(myLayersWindow);
            }
            myLayersWindow.hideNow();
            
            if(myGlobalsWindow == null)
            {
                myGlobalsWindow = GameContext.windowManager.openWindow<global::LevelEditor.Properties.PropertiesWindow>(Str.create("Data/Windows/EditorGlobalsWindow"), WindowType.SystemTopNoModal, null, false);
                GameContext.addPersistentObject(myGlobalsWindow);
            }
            myGlobalsWindow.hideNow();

            // -1 means nothing was saved and falls back to PROPERTIES. Any other value is cast to
            // the enum, and one that matches no case becomes NONE through the default branch.
            int type = LevelEditorConfig.GetInt("LastAdditionalWindowType", -1);
            if(type < 0)
            { 
                SetAdditionalWindowType(AdditionalWindowType.PROPERTIES);
            }
            else
            {
                SetAdditionalWindowType((AdditionalWindowType)type);
            }
            
            if(myObjectInfoPopup == null)
            {
                myObjectInfoPopup = GameContext.windowManager.openWindow<ObjectInfoPopup>(Str.create("Data/Windows/EditorObjectInfoPopup"), WindowType.Tooltip, null, false);
                GameContext.addPersistentObject(myObjectInfoPopup);
            }
            myObjectInfoPopup.hideNow();            

            listenEvents<MouseClickEvent>(OnMouseClickEvent);
            
            if(isNewMainPanel && myMainPanel.myExitButton != null)
            {
                myMainPanel.myExitButton.addListener((ni.game.based.ui.NIButtonBase button) =>
                {
                    // Asks first only when there are unsaved changes and saving is allowed. Yes
                    // saves, resets and leaves; the closed delegate resets and leaves without
                    // saving. With nothing to save the editor leaves at once.
                    if (DebugTools.GetLevelEditor().IsDirty() && DebugTools.GetLevelEditor().myIsSaveLevelAllowed)
                    {
                        ConfirmationWindowMesh confirmationWindow = GameContext.windowManager.openWindowWithFog<ConfirmationWindowMesh>(GameSettings.ConfirmationWindowPath(), WindowType.System, null);
                        confirmationWindow.setFirstText("%SAVE_LEVEL_CHANGES?%");
                        confirmationWindow.setActionButtonText("%YES_BTN%");
                        confirmationWindow.setCancelButtonText("%NO_BTN%");
                        confirmationWindow.setActionDelegate(() =>
                        {
                            // Saves before ResetEditor and before loading the state that was open
                            // before the editor.
                            DebugTools.GetLevelEditor().SaveLevel(null);
                            DebugTools.GetLevelEditor().ResetEditor();
                            GameContext.levelManager.loadLevelOrWindow(GameContext.levelManager.getPreviousStatePath());
                        });
                        confirmationWindow.setClosedDelegate(() =>
                        {
                            DebugTools.GetLevelEditor().ResetEditor();
                            GameContext.levelManager.loadLevelOrWindow(GameContext.levelManager.getPreviousStatePath());
                        });
                    }
                    else
                    {
                        DebugTools.GetLevelEditor().ResetEditor();
                        GameContext.levelManager.loadLevelOrWindow(GameContext.levelManager.getPreviousStatePath());
                    }
                });
            }
            if(isNewMainPanel && myMainPanel.mySaveButton != null)
            {
                myMainPanel.mySaveButton.addListener((ni.game.based.ui.NIButtonBase button) =>
                {
                    DebugTools.GetLevelEditor().TrySaveLevel();
                });
            }
            if(isNewMainPanel && myMainPanel.myReloadButton != null)
            {
                myMainPanel.myReloadButton.addListener((ni.game.based.ui.NIButtonBase button) =>
                {
                    ConfirmationWindowMesh reloadLevelConfirmationWindow = GameContext.windowManager.openWindowWithFog<ConfirmationWindowMesh>(GameSettings.ConfirmationWindowPath(), WindowType.System, null);
                    reloadLevelConfirmationWindow.setFirstText("%RELOAD_LEVEL?%");
                    reloadLevelConfirmationWindow.setActionButtonText("%YES_BTN%");
                    reloadLevelConfirmationWindow.setCancelButtonText("%NO_BTN%");
                    reloadLevelConfirmationWindow.setActionDelegate(() =>
                    {
                        // Closes the confirmation before the reload starts.
                        reloadLevelConfirmationWindow.destroy();
                        DebugTools.GetLevelEditor().ReloadLevel();
                    });
                });
            }

            listenEvents<ComponentFoldedEvent>(OnComponentFoldedEvent);
            listenEvents<ComponentUnfoldedEvent>(OnComponentUnfoldedEvent);
            listenEvents<SequenceChangedEvent>(OnSequenceChangedEvent);
        }

        /// <summary>
        /// Restores the same config-driven state as onCreated for windows that already exist, after
        /// clearing the rendering and FOW properties and refreshing layer checks. It uses the
        /// static windows without null checks, so onCreated must have run first.
        /// </summary>
        public void RefreshPanels()
        {
            showNow();
            
            myMainPanel.showNow();
            myPropertiesWindow.hideNow();
            
            myRenderingWindow.ClearProperties();
            myRenderingWindow.showNow();
            myRenderingWindow.setActive(LevelEditorConfig.GetBool("ShowRenderingWindow", false));

            myFOWWindow.ClearProperties();
            myFOWWindow.showNow();
            myFOWWindow.setActive(LevelEditorConfig.GetBool("ShowFOWWindow", false));

            myLayersWindow.hideNow();
            myLayersWindow.RefreshLayerChecks();
            
            myGlobalsWindow.hideNow();

            int type = LevelEditorConfig.GetInt("LastAdditionalWindowType", -1);
            if(type < 0)
            { 
                SetAdditionalWindowType(AdditionalWindowType.PROPERTIES);
            }
            else
            {
                SetAdditionalWindowType((AdditionalWindowType)type);
            }

            myObjectInfoPopup.hideNow();
        }

        protected override void onUpdateEvent()
        {
            base.onUpdateEvent();

            // Panning needs the left button and space together. Rubber-band selection is switched
            // off meanwhile so the drag does not also select.
            LevelEditor2.myIsMovingLevel = GameContext.windowManager.isLBPressed() && GameContext.windowManager.isKeyPressed(KeyCode.Space);
            if(LevelEditor2.myIsMovingLevel)
            {
                LevelEditor2.myRubberBand.enabled = false;
                Vector2 worldMousePoint = (Vector2)GameContext.getCamera().ScreenToWorldPoint(WindowManager.getMousePoint());

                if(myWasMovingLevel)
                {
                    LevelObject levelObject = LevelObject.getLevelObject();
                    if(levelObject != null)
                    {
                        Vector3 levelLocalPos = levelObject.transform.localPosition;
                        // World-space move since the last frame: the mouse going from (1, 2) to
                        // (1.5, 2) shifts the level by (0.5, 0), and z is kept.
                        Vector2 moveVector = worldMousePoint - myPrevMousePoint;
                        levelObject.transform.localPosition = new Vector3(levelLocalPos.x + moveVector.x, levelLocalPos.y + moveVector.y, levelLocalPos.z);
                    }
                }
                else
                { 
                    //Start drag level
                    myWasMovingLevel = true;
                }
                myPrevMousePoint = worldMousePoint;
            }
            else
            { 
                LevelEditor2.myRubberBand.enabled = true;
                myWasMovingLevel = false;
            }
        }

        /// <summary>
        /// The dot type chosen in the main panel. When it is null or empty, clicks create nothing.
        /// </summary>
        public Str GetMainPanelText()
        {
            return myMainPanel.getDotTypeName();
        }

        private void OnMouseClickEvent(MouseClickEvent e)
        {
            // Creates only on a left click outside the main panel, with a control key held, while
            // the current layer is active.
            if(e.isLeftButtonClick && !myMainPanel.isMouseHovered() && GameContext.windowManager.isAnyControlPressed() && LayerState.IsCurrentActive())
            {
                Str dotTypeName = GetMainPanelText();
                if(!Str.isNullOrEmpty(dotTypeName))
                {
                    ForwardingEntity dotObject = DebugTools.GetLevelEditor().CreateEntityAtMouse(dotTypeName);
                    DebugTools.GetLevelEditor().SelectEntityAndShowProperties(dotObject);
                    // The snapshot is taken once the new entity exists and is selected.
                    DebugTools.GetLevelEditor().SaveSnapshot(true);

                    // Spot types need the level graph rebuilt. The rebuild is scheduled as a job
                    // with zero delay rather than run inside the click handler.
                    if(EELevelObject.getSpotTypeNames().IndexOf(dotTypeName) != -1)
                    {
                        GameContext.jobProcessor.Schedule(0, () =>
                        {
                            ((EELevelObject)LevelObject.getLevelObject()).buildGraph();
                        }, "BuildGraphJob");
                    }
                }
            }
        }

        public void ShowObjectInfo(ForwardingEntity entity)
        {
            // Does nothing while the left button is held or when the ShowObjectsInfo setting is
            // off. Otherwise the popup is hidden first, so a null entity simply leaves it hidden.
            if(myObjectInfoPopup != null && !GameContext.windowManager.isLBPressed() && LevelEditorConfig.GetBool("ShowObjectsInfo", false))
            {
                myObjectInfoPopup.hideNow();

                if(entity != null)
                {
                    myObjectInfoPopup.SetInfoText(EntityUtils.getEntityInfo(entity));

                    ObjectTransform transform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
                    // Moved to the entity's x and y, keeping the popup's own z.
                    myObjectInfoPopup.transform.position = new Vector3(transform.x, transform.y, myObjectInfoPopup.transform.position.z);

                    if (myShowObjectInfoPopupJob != null)
                    {
                        GameContext.jobProcessor.Cancel(myShowObjectInfoPopupJob);
                        myShowObjectInfoPopupJob = null;
                    }
                    // The popup appears only after a delay of 100. A new call within that time
                    // cancels this job and starts another, so the popup shows for the last entity
                    // passed.
                    myShowObjectInfoPopupJob = GameContext.jobProcessor.Schedule(100, ShowObjectInfoPopup, "ShowObjectInfoPopupJob");
                }
            }
        }
        public void HideObjectInfoPopup()
        {
            if(myObjectInfoPopup != null && myObjectInfoPopup.isActiveDeeply())
            {
                myObjectInfoPopup.hideNow();
            }
        }
        private void ShowObjectInfoPopup()
        {
            if(myObjectInfoPopup != null)
                myObjectInfoPopup.showNow();
        }
        public AdditionalWindowType GetCurrentAdditionalWindowType()
        {
            return myCurrentAdditionalWindowType;
        }
        /// <summary>
        /// Called on component fold and unfold events and from the properties window's decor
        /// checkbox.
        /// </summary>
        public void UpdateMainPanelState()
        {
            myMainPanel.tryToChangeSpotType();
            myRenderingWindow.Reset();
            myFOWWindow.Reset();
        }
        /// <summary>
        /// Hands the chosen window to the main panel, or null for NONE. The raw argument is saved,
        /// not the resolved type, so onCreated and RefreshPanels read back exactly what was passed.
        /// </summary>
        public void SetAdditionalWindowType(AdditionalWindowType type)
        {
            switch (type)
            {
                case AdditionalWindowType.PROPERTIES:
                    myMainPanel.setAdditionalWindow(myPropertiesWindow);
                    myCurrentAdditionalWindowType = AdditionalWindowType.PROPERTIES;
                    break;
                case AdditionalWindowType.LAYERS:
                    myMainPanel.setAdditionalWindow(myLayersWindow);
                    myCurrentAdditionalWindowType = AdditionalWindowType.LAYERS;
                    break;
                case AdditionalWindowType.GLOBALS:
                    myMainPanel.setAdditionalWindow(myGlobalsWindow);
                    myCurrentAdditionalWindowType = AdditionalWindowType.GLOBALS;
                    break;
                default:
                    myMainPanel.setAdditionalWindow(null);
                    myCurrentAdditionalWindowType = AdditionalWindowType.NONE;
                    break;
            }

            LevelEditorConfig.SetInt("LastAdditionalWindowType", (int)type, true);
        }
        /// <summary>Fills the additional window shown now anew, from the selection and the level.</summary>
        public void recreateAdditionalWindow()
        {
            PropertyListPanel window = getAdditionalWindow();
            if (window != null)
            {
                window.Reset();
            }
        }
        /// <summary>Puts the additional window shown now at the x the additional windows were last dragged to.</summary>
        public void enableDrag()
        {
            PropertyListPanel window = getAdditionalWindow();
            if (window != null)
            {
                // Only x changes. Without a saved value the window keeps its current x.
                window.transform.position = ComponentUtils.WithX(window.transform.position, LevelEditorConfig.GetFloat("AdditionalWindowPositionX", window.transform.position.x));
            }
        }
        /// <summary>
        /// NONE maps to null, so every caller checks before use.
        /// </summary>
        private PropertyListPanel getAdditionalWindow()
        {
            switch (myCurrentAdditionalWindowType)
            {
                case AdditionalWindowType.PROPERTIES:
                    return myPropertiesWindow;
                case AdditionalWindowType.LAYERS:
                    return myLayersWindow;
                case AdditionalWindowType.GLOBALS:
                    return myGlobalsWindow;
                default:
                    return null;
            }
        }
        public void ResetMainPanelAndWindows()
        {
            myMainPanel.reinit();
            myRenderingWindow.ClearProperties();
            myFOWWindow.ClearProperties();
        }
        public void updateTransformProperty()
        {
            // Only the properties window has these parts. It is updated only while it is both the
            // current and the visible additional window.
            if (myMainPanel.isAdditionalWindowVisible && myCurrentAdditionalWindowType == AdditionalWindowType.PROPERTIES)
            {
                myPropertiesWindow.updateTransformProperty();
            }
        }
        public void updateDescriptorIndicators()
        {
            if (myMainPanel.isAdditionalWindowVisible && myCurrentAdditionalWindowType == AdditionalWindowType.PROPERTIES)
            {
                myPropertiesWindow.updateDescriptorIndicators();
            }
        }
        /// <summary>
        /// Both the window and its saved setting change, so the choice survives into the next
        /// onCreated or RefreshPanels.
        /// </summary>
        public void SetRenderingWindowActive(bool showWindow)
        {
            myRenderingWindow.setActive(showWindow);
            LevelEditorConfig.SetBool("ShowRenderingWindow", showWindow, true);
        }
        public void SetFowWindowActive(bool showWindow)
        {
            myFOWWindow.setActive(showWindow);
            LevelEditorConfig.SetBool("ShowFOWWindow", showWindow, true);
        }

        /// <summary>
        /// Puts the properties, layers and globals windows against the right edge of the camera
        /// view: a right edge at x 10 and a window width of 4 give a centre x of 8. The saved x
        /// uses the properties window's width, and enableDrag later applies it to whichever
        /// additional window is shown.
        /// </summary>
        public void PositionAdditionalWindows()
        {
            myRenderingWindow.ResetPosition();
            myFOWWindow.ResetPosition();

            myPropertiesWindow.transform.position = ComponentUtils.WithX(myPropertiesWindow.transform.position, CameraUtils.getRightTopPoint().x - myPropertiesWindow.getWindowSize().x / 2.0f);
            myLayersWindow.transform.position = ComponentUtils.WithX(myLayersWindow.transform.position, CameraUtils.getRightTopPoint().x - myLayersWindow.getWindowSize().x / 2.0f);
            myGlobalsWindow.transform.position = ComponentUtils.WithX(myGlobalsWindow.transform.position, CameraUtils.getRightTopPoint().x - myGlobalsWindow.getWindowSize().x / 2.0f);
            LevelEditorConfig.SetFloat("AdditionalWindowPositionX", CameraUtils.getRightTopPoint().x - myPropertiesWindow.getWindowSize().x / 2.0f, true);
        }
        /// <summary>
        /// Hides this window and every shared window, including the info popup.
        /// </summary>
        public void HideAllWindows()
        {
            hide();

            myMainPanel.hide();

            //Additional windows
            myObjectInfoPopup.hide();
            myPropertiesWindow.hide();
            myRenderingWindow.hide();
            myFOWWindow.hide();
            myLayersWindow.hide();
            myGlobalsWindow.hide();
        }

        public void updateSelectedDotPosition()
        {
            myPropertiesWindow.updateSelectedDotPosition();
        }

        public void updateObjectsDropDownList()
        {
            myMainPanel.updateDotTypeDropDownList();
        }

        /// <summary>
        /// This method and the three after it forward to the mesh animator panel held by the
        /// properties window, so that window must already exist.
        /// </summary>
        public void ResetMeshAnimatorPanel()
        {
            //Mesh Animator extra panel
            myPropertiesWindow.myMeshAnimatorComponentPanel.GetWindowWidth();
        }

        public void ToggleMeshAnimatorPanel()
        {
            //Mesh Animator extra panel
            myPropertiesWindow.myMeshAnimatorComponentPanel.DecrementOrientation();
        }

        public void SyncMeshAnimatorPanel()
        {
            //Mesh Animator extra panel
            myPropertiesWindow.myMeshAnimatorComponentPanel.NextSequence();
        }

        public void StopMeshAnimatorPanel()
        {
            //Mesh Animator extra panel
            myPropertiesWindow.myMeshAnimatorComponentPanel.ApplyFoldState();
        }

        /// <summary>
        /// Folding or unfolding a component refreshes the spot type, rendering and FOW windows
        /// through UpdateMainPanelState.
        /// </summary>
        private void OnComponentFoldedEvent(ComponentFoldedEvent e)
        {
            UpdateMainPanelState();
        }
        private void OnComponentUnfoldedEvent(ComponentUnfoldedEvent e)
        {
            UpdateMainPanelState();
        }
        private void OnSequenceChangedEvent(SequenceChangedEvent e)
        {
            updateDescriptorIndicators();
        }
    }
}
