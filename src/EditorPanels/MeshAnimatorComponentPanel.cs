/*
 * Edits one MeshAnimator through controls loaded from a layout file: a sequence drop-down list,
 * orientation and FPS spin controls, and three checkboxes. ShowMeshAnimator, or ShowEntity, which
 * finds the animator on an entity, stores the animator and copies its state into the controls. The
 * callbacks registered in onCreated then write each change back to that stored animator. Every
 * callback does nothing while no animator is stored, which is the state after reset. Orientation
 * changes go through updateOrientation, which wraps around the camera list and steps over slots
 * that are empty or hold neither an original nor a flipped sequence.
 */
using App;
using Editor;
using EditorEvents2;
using ni.animation.mesh;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace EditorPanels {
    public class MeshAnimatorComponentPanel : FoldableComponent
    {
        private NIDropDownList myMeshAnimatorSequenceList;
        private NISpinControl myOrientationSpinControl;
        private NISpinControl myFpsSpinControl;
        private NICheckbox myUseAlphaWithColliderCheckbox;
        private NICheckbox myEnableAtRuntimeCheckbox;
        private NICheckbox myStopAnimationCheckbox;
        
        /// <summary>
        /// Animator that every control callback edits; set by ShowMeshAnimator, cleared by reset,
        /// and checked for null in each callback before use.
        /// </summary>
        private MeshAnimator myCurrentMeshAnimator;
        
        private static readonly Str strEditorMeshAnimatorComponentPanelPath = Str.create("Data/Windows/EditorMeshAnimatorComponentPanel");
        
        /// <summary>
        /// The layout is loaded and attached as a child before base.onCreated runs and before the
        /// controls are looked up by the names used in that layout.
        /// </summary>
        protected override void onCreated()
        {
            myComponentPanelName = "MeshAnimatorComponent";
            
            myPanel = GameContext.windowManager.createAsControl<UIWindowBaseObject>(myComponentPanelName);
            myPanel.loadFromFile(strEditorMeshAnimatorComponentPanelPath);
            addChild(myPanel);

            base.onCreated();
            
            myMeshAnimatorSequenceList = getChildByName<NIDropDownList>("MeshAnimatorSequenceList");
            myOrientationSpinControl = getChildByName<NISpinControl>("OrientationSpinControl");
            myFpsSpinControl = getChildByName<NISpinControl>("FpsSpinControl");
            myUseAlphaWithColliderCheckbox = getChildByName<NICheckbox>("UseAlphaWithColliderCheckbox");
            myEnableAtRuntimeCheckbox = getChildByName<NICheckbox>("EnableAtRuntimeCheckbox");
            myStopAnimationCheckbox = getChildByName<NICheckbox>("StopAnimationCheckbox");

            // Sequence selection and FPS edits use plain change delegates, while orientation uses
            // an update delegate whose returned value, from onOrientationUpdated, is the camera
            // index actually set on the animator.
            myMeshAnimatorSequenceList.setOnSelectItemDelegate(onMeshAnimatorSequenceSelect);

            myOrientationSpinControl.setOnValueUpdateDelegate(onOrientationUpdated);
            myFpsSpinControl.setOnValueChangeDelegate(onFpsValueChange);
            myUseAlphaWithColliderCheckbox.addListener(cbUseAlphaWithColliderChanged);
            myEnableAtRuntimeCheckbox.addListener(cbChangeMeshAnimatorDeltaTimeUpdaterComponentEnableAtRuntime);
            myStopAnimationCheckbox.addListener(cbStopAnimationChange);
        }

        public override void reset()
        {
            base.reset();
            // Clearing the animator makes every callback a no-op until ShowMeshAnimator is called
            // again.
            myCurrentMeshAnimator = null;
        }
        
        /// <summary>
        /// Returns false when the entity has no MeshAnimationComponent, otherwise whatever
        /// ShowMeshAnimator returns for that component's animator.
        /// </summary>
        public bool ShowEntity(Entity entity)
        {
            MeshAnimationComponent meshAnimationComponent = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);

            return meshAnimationComponent != null && ShowMeshAnimator(meshAnimationComponent.Animator());
        }
        
        public bool ShowMeshAnimator(MeshAnimator currentMeshAnimator)
        {
            // The animator is stored before the fold check, so the callbacks edit it even when the
            // controls are not refreshed below.
            myCurrentMeshAnimator = currentMeshAnimator;
            
            // base is required because this class hides ApplyFoldState with a void method; when
            // the base call returns true, the controls are left as they are and true is returned.
            if (base.ApplyFoldState())
            {
                return true;
            }

            if (currentMeshAnimator == null)
            {
                return false;
            }
            
            // The list is rebuilt from the animator's sequences and its current sequence is
            // selected, then the orientation range is set from the animator's camera count.
            myMeshAnimatorSequenceList.initialize(currentMeshAnimator.getSequences());
            myMeshAnimatorSequenceList.setSelectedItemIndex(currentMeshAnimator.getCurrentSequenceIndex());
            
            initializeOrientationControl(currentMeshAnimator);
             
            myFpsSpinControl.setValue(currentMeshAnimator.getCurrentSequenceFPS(), false);
            myUseAlphaWithColliderCheckbox.setChecked(currentMeshAnimator.rendererHolder.useAlphaWithCollider);
            myEnableAtRuntimeCheckbox.setChecked(currentMeshAnimator.DeltaTimeUpdaterComponent.GetEnableAtRuntime());
            myStopAnimationCheckbox.setChecked(currentMeshAnimator.DeltaTimeUpdaterComponent.GetStopAnimationOnLoad());

            return true;
        }
        
        /// <summary>
        /// Sets the orientation range to 0 through cameraCount - 1, so 4 cameras give 0 to 3, falls
        /// back to a maximum of 0 when there are no cameras, and then shows the animator's current
        /// camera index.
        /// </summary>
        private void initializeOrientationControl(MeshAnimator currentMeshAnimator)
        {
            if (currentMeshAnimator != null && myOrientationSpinControl != null)
            {
                if (currentMeshAnimator.getCamerasCount() >= 1)
                {
                    myOrientationSpinControl.setMaxValue(currentMeshAnimator.getCamerasCount() - 1, false);
                }
                else
                {
                    myOrientationSpinControl.setMaxValue(0, false);
                }
                
                myOrientationSpinControl.setValue(currentMeshAnimator.getCameraIndex(), true);
            }
        }
        
        // returns new orientation index
        private int updateOrientation(int newOrientationIndex)
        {
            // When the base sequence has no camera list or an empty one, 0 is returned and the
            // animator's camera is left unchanged.
            Sequence baseSequence = myCurrentMeshAnimator.getBaseSequence();
            if (baseSequence.myCameras == null || baseSequence.myCameras.isEmpty())
            {
                return 0;
            }
            
            int currentOrientation = myCurrentMeshAnimator.getCameraIndex();
            // The direction is decided before wrapping: with 4 cameras, going from 3 to 4 counts
            // as an increase and wraps to 0, and going from 0 to -1 counts as a decrease and wraps
            // to 3.
            bool incOrientation = newOrientationIndex > currentOrientation;
            
            if (newOrientationIndex >= myCurrentMeshAnimator.getCamerasCount())
            {
                newOrientationIndex = 0;
            }
            
            if (newOrientationIndex < 0)
            {
                newOrientationIndex = myCurrentMeshAnimator.getCamerasCount() - 1;
            }

            int initOrientation = newOrientationIndex;
            
            // Null camera slots are skipped in the direction of travel, and the first non-null
            // index reached becomes the reference point for detecting a full circle in the loop
            // below.
            Sequence orientationSequence = baseSequence.myCameras.get(newOrientationIndex);
            
            while (orientationSequence == null)
            {
                newOrientationIndex = getSimpleOrderedIndex(newOrientationIndex, incOrientation, baseSequence);
                orientationSequence = baseSequence.myCameras.get(newOrientationIndex);
            }
            initOrientation = newOrientationIndex;
            
            // Keeps stepping until a slot holds an original or flipped sequence, logging and
            // skipping any null slot met on the way; if the walk returns to the reference index, a
            // warning is logged and the loop stops with the index on that reference slot.
            while (!orientationSequence.isOriginalSequence && !orientationSequence.isFlippedSequence)
            {
                newOrientationIndex = getSimpleOrderedIndex(newOrientationIndex, incOrientation, baseSequence);
                
                orientationSequence = baseSequence.myCameras.get(newOrientationIndex);
                
                while (orientationSequence == null)
                {
                    Debug.LogError("Missing camera in animator:" + myCurrentMeshAnimator.name + "; seq name:" + myCurrentMeshAnimator.getCurrentSequenceName(false));
                    
                    newOrientationIndex = getSimpleOrderedIndex(newOrientationIndex, incOrientation, baseSequence);
                    
                    orientationSequence = baseSequence.myCameras.get(newOrientationIndex);
                }
                
                if (newOrientationIndex == initOrientation)
                {/// no any orientable sequences - probably something wrong with setup
                    Debug.LogWarning("No original/flipped sequences found, probably error in composite: " + myCurrentMeshAnimator.name);
                    
                    break;    
                }
            }
            
            // The animator is switched to the chosen camera, and the same index is returned to the
            // spin control's update delegate.
            myCurrentMeshAnimator.setCameraIndex(newOrientationIndex);
            
            return newOrientationIndex;
        }

        /// <summary>
        /// Moves one step forward or back through the sequence's camera list and wraps at both
        /// ends: with 4 cameras, stepping forward from 3 gives 0 and stepping back from 0 gives 3.
        /// </summary>
        private int getSimpleOrderedIndex(int orientationIndex, bool incOrientation, Sequence sequence)
        {
            if (incOrientation)
            {
                orientationIndex++;

                if (orientationIndex == sequence.myCameras.size())
                {
                    orientationIndex = 0;
                }
            }
            else
            {
                orientationIndex--;
                
                if (orientationIndex < 0)
                {
                    orientationIndex = sequence.myCameras.size() - 1;
                }
            }
            
            return orientationIndex;
        }
        
        /// <summary>
        /// These four public methods drive the controls the way a user would: GetWindowWidth and
        /// DecrementOrientation step the orientation spin control up or down, and ApplyFoldState
        /// and NextSequence move the sequence list back or forward by one item.
        /// </summary>
        public new void GetWindowWidth()
        {
            myOrientationSpinControl.incValue();
        }
        
        public void DecrementOrientation()
        {
            myOrientationSpinControl.decValue();
        }
        
        public new void ApplyFoldState()
        {
            myMeshAnimatorSequenceList.prevItem();
        }

        public void NextSequence()
        {
            myMeshAnimatorSequenceList.nextItem();
        }
        
        /// <summary>
        /// Switches the animator to the selected sequence, refreshes the orientation range and
        /// value from it, fires SequenceChangedEvent for other listeners, and then shows the new
        /// sequence's FPS.
        /// </summary>
        private void onMeshAnimatorSequenceSelect()
        {
            if (myCurrentMeshAnimator != null)
            {
                myCurrentMeshAnimator.setSequence(myMeshAnimatorSequenceList.getSelectedItemIndex(), SequenceSwitchType.Normal);

                initializeOrientationControl(myCurrentMeshAnimator);
            
                GameContext.eventRouter.fireEvent<SequenceChangedEvent>(new SequenceChangedEvent());
            
                myFpsSpinControl.setValue(myCurrentMeshAnimator.getCurrentSequenceFPS(), false);
            }
        }
        
        /// <summary>
        /// Returns 0 when no animator is shown; otherwise the float value is truncated to int and
        /// the index that updateOrientation settles on is returned.
        /// </summary>
        private float onOrientationUpdated(float newValue)
        {
            int orientationCurrent = 0;
            
            if (myCurrentMeshAnimator != null)
            {
                orientationCurrent = updateOrientation((int)newValue);
            }
            
            return orientationCurrent;
        }
        
        /// <summary>
        /// The cast truncates, so a value of 24.9 sets 24 FPS on the current sequence.
        /// </summary>
        private void onFpsValueChange(float newValue)
        {
            if (myCurrentMeshAnimator != null)
            {
                myCurrentMeshAnimator.setCurrentSequenceFPS((int)newValue);
            }
        }
        
        /// <summary>
        /// Copies the checkbox state to the useAlphaWithCollider flag on the shown animator's
        /// renderer holder.
        /// </summary>
        private void cbUseAlphaWithColliderChanged(NIButtonBase control)
        {
            if (myCurrentMeshAnimator != null)
            {
                myCurrentMeshAnimator.rendererHolder.useAlphaWithCollider = myUseAlphaWithColliderCheckbox.isChecked();
            }
        }
        
        private void cbChangeMeshAnimatorDeltaTimeUpdaterComponentEnableAtRuntime(NIButtonBase control)
        {
            if (myCurrentMeshAnimator != null)
            {
                myCurrentMeshAnimator.DeltaTimeUpdaterComponent.SetEnableAtRuntime(myEnableAtRuntimeCheckbox.isChecked());
            }
        }

        /// <summary>
        /// Stores the stop-on-load flag and also applies it at once: checking the box stops the
        /// entity's AnimationComponent, and unchecking it starts the component playing.
        /// </summary>
        private void cbStopAnimationChange(NIButtonBase control)
        {
            if (myCurrentMeshAnimator != null)
            {
                myCurrentMeshAnimator.DeltaTimeUpdaterComponent.SetStopAnimationOnLoad(myStopAnimationCheckbox.isChecked());

                AnimationComponent animationComponent = myCurrentMeshAnimator.getEntity().GetComponent<AnimationComponent>(AnimationComponent.index);
                
                if (myStopAnimationCheckbox.isChecked())
                {
                    animationComponent.Stop(null, SequenceSwitchType.Normal);
                    
                    return;
                }
                
                animationComponent.StartPlaying();            
            }
        }
    }
}
