/*
 * Hosts the mesh animator editor. It creates a canvas for the edited object, opens the main and
 * properties panels, and builds a timeline panel whose callbacks pass frame and keyframe edits to
 * the shared CompositeAnimatorEditor. Event listeners handle object selection, control-click part
 * placement, Escape and sequence changes. A per-frame listener keeps the timeline cursor in step
 * with the animator's playing frame. When a main entity is loaded, closing or switching objects
 * first asks for confirmation and can export under the name typed in the main panel before closing
 * or loading the next object.
 */
using System;
using UnityEngine;
using ni.ui;
using ni.ui.std;
using ni.game.based;
using ni.game.based.ui;
using ni.animation.mesh;
using ni.utils.str;
using ni.ui.std.timeline;
using Tweening;
using App;
using Audio;
using Editor;
using EditorEvents;
using EditorEvents2;

namespace EditorWindows
{
    public class MeshAnimatorEditorWindow : UIWindowBase
    {
        public readonly static Str strName = Str.create("MeshAnimatorEditorWindow");
        public readonly static Str strTimeLineWindowPath = Str.create("Data/Windows/MAEditorComponents/EditorTimelineWindow");

        BaseObject myCanvas;
        CompositeAnimatorEditor myMeshAnimatorEditor;
        public ObjectsWindow myMainPanel;
        PropertiesButtonPanel myPropertiesButtonPanel;

        TimelinePanel myTimeLinePanel; 

        public MeshAnimatorEditorWindow() { }
        public TimelinePanel TimeLinePanel 
        { 
            get { return myTimeLinePanel; } 
            set { myTimeLinePanel = value; }
        }

        /// <summary>
        /// Per-frame callback registered with the job processor when the timeline is first built.
        /// It is kept so the destroy handler can remove it, and it is checked for null so it is
        /// registered only once.
        /// </summary>
        FloatCallback myFrameListener = null;

        protected override void onCreated()
        {
            base.onCreated();
            myMeshAnimatorEditor = DebugTools.GetMeshAnimatorEditor();
            myMeshAnimatorEditor.SetEditorWindow(this);
            myCanvas = BaseObject.createObject<BaseObject>();
            myCanvas.name = "ObjectEditorCanvas";
            ComponentUtils.setZPosition(myCanvas.transform, 900f);
            addChild(myCanvas);
            myMainPanel = GameContext.windowManager.openWindow<ObjectsWindow>(Str.create("Data/Windows/MAEditorComponents/MeshAnimatorEditorMainPanel"), WindowType.SystemTopNoModal);
            myMainPanel.AttachToMainWindow(this);
            myPropertiesButtonPanel = GameContext.windowManager.openWindow<PropertiesButtonPanel>(Str.create("Data/Windows/MAEditorComponents/MAEditorPropertiesButtonPanel"), WindowType.SystemTopNoModal);
            InitializeTimeline();
            if(myMainPanel.myExitButton != null)
            {
                myMainPanel.myExitButton.addListener(onExitButtonHandler);
            }
            // Selection events switch the edited object only in objects mode, whereas
            // ObjectTypeEvent below switches it unconditionally.
            listenEvents<ObjectSelectionEvent>((e) => { if (e.isObjectsMode) setNextEditableObject(e.objectType); });
            if(myMainPanel.mySaveButton != null)
            {
                myMainPanel.mySaveButton.addListener(onSaveButtonHandler);
            }
            if(myMainPanel.myTimelineButton != null)
            {
                myMainPanel.myTimelineButton.addListener(onTimelineButtonHandler);
            }
            listenEvents<MouseClickEvent>((e)=> {
                // A part is added only on a left click outside the main panel, while
                // windowManager.isAnyControlPressed() is true and the editor has an active frame.
                // The selected object name is used for both name arguments, and the type is
                // normal.
                if(e.isLeftButtonClick && (!myMainPanel.isMouseHovered()) && (GameContext.windowManager.isAnyControlPressed()) && myMeshAnimatorEditor.HasActiveFrame())
                {
                    Str name = myMainPanel.GetSelectedObjectName();
                    Entity optc = myMeshAnimatorEditor.AddPart(name, name, PartTypeEnum.normal, true);
                    MeshAnimationComponent meshModule = optc.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
                    NameComponent partModule = optc.GetComponent<NameComponent>(NameComponent.index);
                    
                    // The new part's stored name and animator are passed to InsertPartKeyFrames. A
                    // RefreshRequestEvent is then fired so listeners can redraw.
                    myMeshAnimatorEditor.InsertPartKeyFrames(partModule.NameComponentData, meshModule.Animator(), 0, true, false);
                    
                    GameContext.eventRouter.fireEvent<RefreshRequestEvent>(new RefreshRequestEvent());
                }
            });
            listenEvents<KeyDownEvent>((e) => {if(e.myKeyCode == KeyCode.Escape) { closeEditor(); }});
            listenEvents<ObjectTypeEvent>((e) => { setNextEditableObject(e.objectType); });
            listenEvents<SequenceChangedEvent>((e) => {
                RefreshKeyFrames();
                // After a sequence change the timeline markers are rebuilt and the tech part
                // highlight is applied again from the TechPartActive setting, which defaults to
                // true.
                myMeshAnimatorEditor.ShowTechPartHighlight(LevelEditorConfig.GetBool("TechPartActive", true));
            });
            // Unregisters the frame listener when the window is destroyed, so the job processor
            // stops calling onMeshFrameChanged on it.
            addDestroyHandler(() => {
                if (myFrameListener != null)
                {
                    GameContext.jobProcessor.RemoveFrameListener(myFrameListener);
                    myFrameListener = null;
                }
            }, null);
        }

        void onExitButtonHandler(NIButtonBase button)
        {
            closeEditor();
        }

        void onSaveButtonHandler(NIButtonBase button)
        {
            myMeshAnimatorEditor.ExportAnimator(Str.create(myMainPanel.myNewObjectNameInputField.getText()), null, true);
        }

        void onTimelineButtonHandler(NIButtonBase button)
        {
            // The toggle flips the current activeInHierarchy state. It also saves the new state
            // under TimelinePanelActive, which InitializeTimeline reads when it sets visibility.
            bool value = !myTimeLinePanel.gameObject.activeInHierarchy;
            LevelEditorConfig.SetBool("TimelinePanelActive", value, true);
            myTimeLinePanel.gameObject.SetActive(value);
        }

        /// <summary>
        /// Rebuilds the timeline markers from the current sequence. The panel is created first if
        /// it is missing, and then reset. Each keyframe's frame is marked, and the last frame
        /// becomes SequenceFrameCount - 1; for example, 30 frames give last index 29. With no main
        /// animator the timeline stays reset, and with null myKeyFrames the last frame is not set.
        /// </summary>
        public void RefreshKeyFrames()
        {
            if (myTimeLinePanel == null)
            {
                InitializeTimeline();
            }
            myTimeLinePanel.reset();
            MeshAnimator meshAnimator = myMeshAnimatorEditor.GetMainMeshAnimator();
            if (meshAnimator != null)
            {
                Sequence curSequence = meshAnimator.getCurrentSequence();
                if (curSequence.myKeyFrames != null)
                {
                    for (int i = 0; i < curSequence.myKeyFrames.size(); ++i)
                    {
                        KeyFrame frame = curSequence.myKeyFrames.get(i);
                        myTimeLinePanel.getTimelineGrid().setKeyFrame(frame.myFrame, true, false);
                    }
                    myTimeLinePanel.getTimelineGrid().setLastFrame(meshAnimator.SequenceFrameCount - 1, true);
                }
            }
        }

        /// <summary>
        /// The first call creates the panel, sizes it to the UI canvas and sets x to half the width
        /// left over. For example, a 1920 canvas and a 1200 panel give x = 360, and y is the
        /// panel's own height. The frame listener is added once at this point. Later calls only
        /// reset the existing panel. Delegates and visibility are reapplied on every call, and
        /// visibility defaults to hidden.
        /// </summary>
        public void InitializeTimeline()
        {
            if (myTimeLinePanel == null)
            {
                GameObject canvasObject = UIHelper.getOrCreateCanvas();
                RectTransform canvaseRectTransform = canvasObject.GetComponent<RectTransform>();
                myTimeLinePanel = TimelinePanel.create();
                ComponentUtils.setSizeForParentRect(canvasObject, myTimeLinePanel.gameObject);
                RectTransform timelinePanelRectTransform = myTimeLinePanel.getRectTransform();
                timelinePanelRectTransform.position = new Vector3(0.5f * (canvaseRectTransform.rect.width - timelinePanelRectTransform.rect.width), timelinePanelRectTransform.rect.height, 0f);
                if (myFrameListener == null)
                {
                    myFrameListener = onMeshFrameChanged;
                    GameContext.jobProcessor.AddFrameListener(myFrameListener);
                }
            }
            else
            {
                myTimeLinePanel.reset();
            }
            myTimeLinePanel.setDelegates(resetCurrentFrame, resetKeyFrame);
            myTimeLinePanel.getTimelineGrid().setCurrentFrameDelegate(updateCurrentAnimationFrame);
            myTimeLinePanel.getTimelineGrid().setKeyFrameDelegate(createKeyFrame, deleteKeyFrame);
            myTimeLinePanel.getTimelineGrid().setLastFrameDelegate(setLastFrame);
            myTimeLinePanel.gameObject.SetActive(LevelEditorConfig.GetBool("TimelinePanelActive", false));
        }

        /// <summary>
        /// Called every frame. It reads the animator's current sequence frame and acts only when
        /// that frame differs from the editor's active frame. It then moves the timeline cursor and
        /// stores the frame as active, so a frame that stays the same causes no updates.
        /// </summary>
        void onMeshFrameChanged(float deltaTime)
        {
            MeshAnimator meshAnimator = myMeshAnimatorEditor.GetMainMeshAnimator();
            if (meshAnimator != null)
            {
                int currentFrame = meshAnimator.getCurrentSequenceFrame();
                if(currentFrame != myMeshAnimatorEditor.GetActiveFrameIndex())
                {
                    myTimeLinePanel.getTimelineGrid().setCurrentFrame(currentFrame, false);
                    myMeshAnimatorEditor.SetActiveFrameIndex(currentFrame);
                }
            }
        }

        /// <summary>
        /// Resetting the current frame refreshes the editor, clears any part selection, then
        /// unpauses and restarts playback on the main animator entity's AnimationComponent.
        /// </summary>
        void resetCurrentFrame()
        {
            BaseObject meshAnimatorObject = myMeshAnimatorEditor.GetMainMeshAnimator();
            if (meshAnimatorObject != null)
            {
                myMeshAnimatorEditor.OnEditorRefresh();
                myMeshAnimatorEditor.ClearSelection(true);
                AnimationComponent animation = meshAnimatorObject.getEntity().GetComponent<AnimationComponent>(AnimationComponent.index);
                animation.SetPause(false);
                animation.StartPlaying();
            }
        }

        /// <summary>
        /// Resetting a keyframe refreshes the editor and pauses playback, leaving the selection in
        /// place.
        /// </summary>
        void resetKeyFrame()
        {
            BaseObject meshAnimatorObject = myMeshAnimatorEditor.GetMainMeshAnimator();
            if (meshAnimatorObject != null)
            {
                myMeshAnimatorEditor.OnEditorRefresh();
                meshAnimatorObject.getEntity().GetComponent<AnimationComponent>(AnimationComponent.index).SetPause(true);
            }
        }

        void updateCurrentAnimationFrame(int frame)
        {
            myMeshAnimatorEditor.SetFrame(frame);
        }

        /// <summary>
        /// Creating a keyframe applies the frame to the parts first, then moves the editor to that
        /// frame.
        /// </summary>
        void createKeyFrame(int keyFrame)
        {
            myMeshAnimatorEditor.SetFrameOnParts(keyFrame);
            myMeshAnimatorEditor.SetFrame(keyFrame);
        }

        void deleteKeyFrame(int keyFrame)
        {
            myMeshAnimatorEditor.RemoveKeyFramesAt(keyFrame);
        }

        /// <summary>
        /// The timeline passes a zero-based last index while the sequence stores a count. Index 29
        /// becomes myFramesCountForComposite 30, which mirrors the SequenceFrameCount - 1 used in
        /// RefreshKeyFrames. The sequence's keyframes are then reset with that count.
        /// </summary>
        void setLastFrame(int index)
        {
            MeshAnimator meshAnimator = myMeshAnimatorEditor.GetMainMeshAnimator();
            if (meshAnimator != null)
            {
                Sequence curSequence = meshAnimator.getCurrentSequence();
                curSequence.myFramesCountForComposite = index + 1;
                meshAnimator._resetKeyFrames(curSequence);
            }
        }

        public bool IsKeyFrame(int frame)
        {
            return myTimeLinePanel.getTimelineGrid().isKeyFrame(frame);
        }

        /// <summary>
        /// Confirm action of the save dialog: exports under the name in the input field, then
        /// closes the editor.
        /// </summary>
        void triggerOnEndEditingOKButtonHandler()
        {
            myMeshAnimatorEditor.ExportAnimator(Str.create(myMainPanel.myNewObjectNameInputField.getText()), null, true);
            myMeshAnimatorEditor.CloseEditor();
        }

        /// <summary>
        /// Registered as the save dialog's closed delegate: closes the editor without exporting.
        /// </summary>
        void triggerOnEndEditingCancelButtonHandler()
        {
            myMeshAnimatorEditor.CloseEditor();
        }

        /// <summary>
        /// Shows or hides the main panel and the properties button panel together; the timeline is
        /// not touched.
        /// </summary>
        public void SetWindowActive(bool value)
        {
            myMainPanel.setActive(value);
            ((PropertiesWindowBase)myPropertiesButtonPanel).SetVisible(value);
        }

        public void SetMainPanelActive(bool value)
        {
            myMainPanel.SetObjectsMode(value);
        }

        public BaseObject GetCanvas()
        {
            return myCanvas;
        }

        public SequencesWindow GetPropertiesPanel()
        {
            return myPropertiesButtonPanel.GetSequencesWindow();
        }

        public void HidePropertiesPanel()
        {
            myPropertiesButtonPanel.ToggleVisible();
        }

        /// <summary>
        /// Called once an object is loaded. It copies the object's base name into the input field,
        /// parents the main animator under the canvas, shows the properties panels, rebuilds the
        /// timeline markers and turns objects mode off.
        /// </summary>
        public void LoadEditedObject()
        {
            SetNewObjectName(myMeshAnimatorEditor.nameOfBase.String);
            BaseObject canvas = GetCanvas();
            canvas.addChild(myMeshAnimatorEditor.GetMainMeshAnimator());
            
            myPropertiesButtonPanel.ShowAllPanels();
            RefreshKeyFrames();
            SetMainPanelActive(false);
        }

        /// <summary>
        /// With a main entity loaded, a fogged save confirmation opens: the action button saves and
        /// closes, and closing the dialog closes without saving. With no main entity the editor
        /// closes straight away.
        /// </summary>
        void closeEditor()
        {
            if (myMeshAnimatorEditor.HasMainEntity())
            {
                ConfirmationWindowMesh saveChangesConfirmationWindow = GameContext.windowManager.openWindowWithFog<ConfirmationWindowMesh>(GameSettings.ConfirmationWindowPath(), WindowType.System);
                saveChangesConfirmationWindow.setFirstText("Сохранить объект?");
                saveChangesConfirmationWindow.setActionButtonText("Да");
                saveChangesConfirmationWindow.setCancelButtonText("Нет");
                saveChangesConfirmationWindow.setActionDelegate(triggerOnEndEditingOKButtonHandler);
                saveChangesConfirmationWindow.setClosedDelegate(triggerOnEndEditingCancelButtonHandler);
            }
            else
            {
                myMeshAnimatorEditor.CloseEditor();
            }
        }

        public void SetNewObjectName(string newObjectName)
        {
            myMainPanel.myNewObjectNameInputField.setText(newObjectName);
        }

        /// <summary>
        /// With an object loaded, switching takes two dialogs. The first asks whether to leave
        /// editing. Confirming destroys it and opens a save dialog, where saving exports the
        /// current object and then loads the new one, and declining only loads the new one. The
        /// first dialog's closed delegate is empty, so cancelling keeps the current object. With
        /// nothing loaded the new animator is loaded directly.
        /// </summary>
        void setNextEditableObject(Str meshAnimatorName)
        {
            if (myMeshAnimatorEditor.HasMainEntity())
            {
                ConfirmationWindowMesh endEditingConfirmationWindow = GameContext.windowManager.openWindowWithFog<ConfirmationWindowMesh>(GameSettings.ConfirmationWindowPath(), WindowType.System);
                endEditingConfirmationWindow.setFirstText("Выйти из редактирования данного объекта?");
                endEditingConfirmationWindow.setActionButtonText("Да");
                endEditingConfirmationWindow.setCancelButtonText("Отмена");
                endEditingConfirmationWindow.setActionDelegate(()=> {
                    endEditingConfirmationWindow.destroy();
                    ConfirmationWindowMesh saveChangesConfirmationWindow = GameContext.windowManager.openWindowWithFog<ConfirmationWindowMesh>(GameSettings.ConfirmationWindowPath(), WindowType.System);
                    saveChangesConfirmationWindow.setFirstText("Сохранить объект?");
                    saveChangesConfirmationWindow.setActionButtonText("Да");
                    saveChangesConfirmationWindow.setCancelButtonText("Нет");
                    // The name is read when the save dialog opens, before any LoadAnimator call,
                    // and the closure below captures it for the export.
                    string oldName = myMainPanel.myNewObjectNameInputField.getText();
                    saveChangesConfirmationWindow.setActionDelegate(() => {
                        myMeshAnimatorEditor.ExportAnimator(Str.create(oldName), null, true);
                        myMeshAnimatorEditor.LoadAnimator(meshAnimatorName);
                        saveChangesConfirmationWindow.destroy();
                    });
                    saveChangesConfirmationWindow.setClosedDelegate(() => {
                        myMeshAnimatorEditor.LoadAnimator(meshAnimatorName);
                    });
                });
                endEditingConfirmationWindow.setClosedDelegate(() => { });
            }
            else
            {
                myMeshAnimatorEditor.LoadAnimator(meshAnimatorName);
            }
        }

        public void updateTransformProperty()
        {
            _ = myMainPanel.isAdditionalWindowVisible;
        }
    }
}
