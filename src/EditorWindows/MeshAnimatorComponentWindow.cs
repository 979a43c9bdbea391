/*
 * Standalone properties window for editing a MeshAnimator. It binds seven controls from its layout
 * by name, and ShowMeshAnimator fills them from the animator. Each control change is written
 * straight back to the animator. The edited animator is kept in myCurrentMeshAnimator, which
 * ShowMeshAnimator or TrySetEntity set and reset clears; every handler checks it for null.
 * Switching sequence refreshes both the orientation range and the FPS value. SetComponentsReadOnly
 * locks or unlocks all seven controls.
 */
using App;
using Editor;
using EditorEvents2;
using ni.animation.mesh;
using ni.game.based.ui;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace EditorWindows
{
    public class MeshAnimatorComponentWindow : PropertiesWindowBase
    {

        private NIDropDownList myMeshAnimatorSequenceList;
        private NISpinControl myOrientationSpinControl;
        private NISpinControl myFpsSpinControl;
        private NICheckbox myUseAlphaWithColliderCheckbox;
        private NICheckbox myEnableAtRuntimeCheckbox;
        private NICheckbox myStopAnimationCheckbox;
        private NICheckbox myVisibleCheckbox;

        /// <summary>
        /// Key strings handed to PropertiesWindowBase for this window's X, Y and active settings.
        /// </summary>
        public override string PositionXKey()
        {
            return "MeshAnimatorComponentWindowX";
        }

        public override string PositionYKey()
        {
            return "MeshAnimatorComponentWindowY";
        }

        public override string ActiveKey()
        {
            return "MeshAnimatorComponentWindowActive";
        }

        protected override void onCreated()
        {
            // base.onCreated runs before the controls are looked up by name.
            base.onCreated();

            myMeshAnimatorSequenceList = getChildByName<NIDropDownList>("MeshAnimatorSequenceList");
            myOrientationSpinControl = getChildByName<NISpinControl>("OrientationSpinControl");
            myFpsSpinControl = getChildByName<NISpinControl>("FpsSpinControl");
            myUseAlphaWithColliderCheckbox = getChildByName<NICheckbox>("UseAlphaWithColliderCheckbox");
            myEnableAtRuntimeCheckbox = getChildByName<NICheckbox>("EnableAtRuntimeCheckbox");
            myStopAnimationCheckbox = getChildByName<NICheckbox>("StopAnimationCheckbox");
            myVisibleCheckbox = getChildByName<NICheckbox>("VisibleCheckbox");

            // The dropdown and spin controls report through delegates. The checkboxes use button
            // listeners whose handlers read the checkbox state rather than the button passed in.
            myMeshAnimatorSequenceList.setOnSelectItemDelegate(onSequenceValueChanged);
            myOrientationSpinControl.setOnValueChangeDelegate(onOrientationValueChanged);
            myFpsSpinControl.setOnValueChangeDelegate(onFpsValueChanged);
            myUseAlphaWithColliderCheckbox.addListener(onUseAlphaButtonPressed);
            myEnableAtRuntimeCheckbox.addListener(onEnableAtRuntimeButtonPressed);
            myStopAnimationCheckbox.addListener(onStopAnimationButtonPressed);
            myVisibleCheckbox.addListener(onVisibleButtonPressed);
        }

        /// <summary>
        /// Dropdown and spin controls are locked with setReadOnly and checkboxes with setEnabled,
        /// so the flag is inverted for the checkboxes.
        /// </summary>
        public override void SetComponentsReadOnly(bool readOnly)
        {
            base.SetComponentsReadOnly(readOnly);

            myMeshAnimatorSequenceList.setReadOnly(readOnly);
            myOrientationSpinControl.setReadOnly(readOnly);
            myFpsSpinControl.setReadOnly(readOnly);
            myUseAlphaWithColliderCheckbox.setEnabled(!readOnly);
            myEnableAtRuntimeCheckbox.setEnabled(!readOnly);
            myStopAnimationCheckbox.setEnabled(!readOnly);
            myVisibleCheckbox.setEnabled(!readOnly);
        }

        public override void reset()
        {
            base.reset();

            // Clearing the animator after base.reset turns every change handler into a no-op until
            // ShowMeshAnimator is called again.
            myCurrentMeshAnimator = null;
        }

        protected MeshAnimator myCurrentMeshAnimator;

        /// <summary>
        /// Returns false when the entity has no MeshAnimationComponent; otherwise it returns the
        /// result of showing that component's animator.
        /// </summary>
        public bool TrySetEntity(Entity entity)
        {
            var meshAnimator = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);

            return meshAnimator != null && ShowMeshAnimator(meshAnimator.Animator());
        }

        public virtual bool ShowMeshAnimator(MeshAnimator meshAnimator)
        {
            // Stored even when null, so a null argument also stops the handlers from editing any
            // animator shown before.
            myCurrentMeshAnimator = meshAnimator;

            // Every control is refilled on each call with a non-null animator. The sequence list
            // is rebuilt from getSequences before the current index is selected in it.
            if (meshAnimator != null)
            {
                myMeshAnimatorSequenceList.initialize(meshAnimator.getSequences());
                myMeshAnimatorSequenceList.setSelectedItemIndex(meshAnimator.getCurrentSequenceIndex());
                setUpOrientationBoundsAndValue(meshAnimator);
                myFpsSpinControl.setValue(meshAnimator.getCurrentSequenceFPS());
                myUseAlphaWithColliderCheckbox.setChecked(meshAnimator.rendererHolder.useAlphaWithCollider);
                myEnableAtRuntimeCheckbox.setChecked(meshAnimator.DeltaTimeUpdaterComponent.GetEnableAtRuntime());
                myStopAnimationCheckbox.setChecked(meshAnimator.DeltaTimeUpdaterComponent.GetStopAnimationOnLoad());
                myVisibleCheckbox.setChecked(meshAnimator.Visible);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Caps the orientation spin control at the last camera index and shows the current index.
        /// With 4 cameras the maximum becomes 3; with no cameras it becomes 0 rather than -1.
        /// </summary>
        private void setUpOrientationBoundsAndValue(MeshAnimator meshAnimator)
        {
            if (meshAnimator != null && myOrientationSpinControl != null)
            {
                if (meshAnimator.getCamerasCount() >= 1)
                {
                    myOrientationSpinControl.setMaxValue(meshAnimator.getCamerasCount() - 1);
                }
                else
                {
                    myOrientationSpinControl.setMaxValue(0);
                }
                myOrientationSpinControl.setValue(meshAnimator.getCameraIndex(), true);
            }
        }

        void onSequenceValueChanged()
        {
            // The sequence is chosen by the selected item's name rather than its index, and the
            // name is read before the null check.
            var sequenceName = myMeshAnimatorSequenceList.getSelectedItem();
            if (myCurrentMeshAnimator != null)
            {
                // Switches with SequenceSwitchType.Normal. The camera count and index are then
                // re-read so the orientation bounds match the animator after the switch.
                myCurrentMeshAnimator.setSequence(sequenceName, SequenceSwitchType.Normal);
                setUpOrientationBoundsAndValue(myCurrentMeshAnimator);
                GameContext.eventRouter.fireEvent(new SequenceChangedEvent());
                // Shows the chosen sequence's own myFPS, so the FPS control follows the new
                // sequence rather than keeping the previous value.
                myFpsSpinControl.setValue(myCurrentMeshAnimator.getSequence(sequenceName).myFPS);
            }
        }

        void onOrientationValueChanged(float value)
        {
            if (myCurrentMeshAnimator != null)
            {
                myCurrentMeshAnimator.setCameraIndex((int)value);
            }
        }

        /// <summary>
        /// The spin value is truncated to int, so 24.9 becomes 24 frames per second; the
        /// orientation handler truncates the same way.
        /// </summary>
        void onFpsValueChanged(float value)
        {
            if (myCurrentMeshAnimator != null)
            {
                myCurrentMeshAnimator.setCurrentSequenceFPS((int)value);
            }
        }

        void onUseAlphaButtonPressed(NIButtonBase btn)
        {
            if (myCurrentMeshAnimator != null)
            {
                myCurrentMeshAnimator.rendererHolder.useAlphaWithCollider = myUseAlphaWithColliderCheckbox.isChecked();
            }
        }

        void onEnableAtRuntimeButtonPressed(NIButtonBase btn)
        {
            if (myCurrentMeshAnimator != null)
            {
                myCurrentMeshAnimator.DeltaTimeUpdaterComponent.SetEnableAtRuntime(myEnableAtRuntimeCheckbox.isChecked());
            }
        }

        /// <summary>
        /// Besides storing the stop-on-load flag, this applies it at once: checked stops the
        /// entity's AnimationComponent, and unchecked starts it playing again.
        /// </summary>
        void onStopAnimationButtonPressed(NIButtonBase btn)
        {
            if (myCurrentMeshAnimator != null)
            {
                myCurrentMeshAnimator.DeltaTimeUpdaterComponent.SetStopAnimationOnLoad(myStopAnimationCheckbox.isChecked());

                var animatedComputedEntity = myCurrentMeshAnimator.getEntity().GetComponent<AnimationComponent>(AnimationComponent.index);

                if (myStopAnimationCheckbox.isChecked())
                {
                    animatedComputedEntity.Stop(null, SequenceSwitchType.Normal);
                }
                else
                {
                    animatedComputedEntity.StartPlaying();
                }    
            }
        }

        /// <summary>
        /// Writes the checkbox state to the animator's Visible property each time the box is
        /// pressed.
        /// </summary>
        void onVisibleButtonPressed(NIButtonBase btn)
        {
            if (myCurrentMeshAnimator != null)
            {
                myCurrentMeshAnimator.Visible  = myVisibleCheckbox.isChecked();
            }
        }
    }
}
