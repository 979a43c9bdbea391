/*
 * Lists the main mesh animator's sequences in a scrollable list as checkbox tree items, each
 * holding hidden child items for its cameras, and lets the user add a sequence by a sanitized
 * name. Each item has two checkboxes. The select checkbox marks it for key framing and is kept in
 * step between a sequence, its cameras and the select-all checkbox. The main checkbox makes it the
 * animator's current sequence or camera, sets frame 0 and fires a SequenceChangedEvent. Small
 * nested context classes carry the owner window, the animator and per-item data into each
 * listener. The list is rebuilt on every ClearRequestEvent, and each rebuild first destroys the
 * old items.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ni.utils.str;
using UnityEngine;
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using Tweening;
using EditorEvents2;
using ni.animation.mesh;
using Editor;
using ni;
using ni.game.gameresources;
using App;
using Audio;
using Collections;
using EditorEvents;

namespace EditorWindows
{
    public class SequencesWindow : PropertiesWindowBase
    {
        /// <summary>
        /// The three key overrides return this window's own key names for its x, its y and its
        /// active state.
        /// </summary>
        public override string PositionXKey()
        {
            return "SequencesWindowX";
        }

        public override string PositionYKey()
        {
            return "SequencesWindowY";
        }

        public override string ActiveKey()
        {
            return "SequencesWindowActive";
        }

        protected override void onCreated()
        {
            base.onCreated();
            this.myMeshAnimatorEditor = DebugTools.GetMeshAnimatorEditor();
            this.mySequenceContainer = this.getChildByName<ScrollableList>("SequenceContainerScroll");
            this.mySelectAllCheckbox = this.getChildByName<NICheckbox>("SelectAllCheck");
            this.myNewSequenceButton = this.getChildByName<NIButtonMesh>("NewSequenceButton");
            this.myNewSequenceButton.addListener(new NIButtonBaseMesh.onButtonPressed(this.createSequenceTouch));
            this.myNewSequenceNameInputField = this.getChildByName<InputFieldObject>("NewSequenceNameInputField");
            this.myNewSequenceNameInputField.setText(SequencesWindow.strNewSequenceName.String);
            this.myNewSequenceNameInputField.setOnEndEditDelegate(new ActionCallback(this.updateNewSequenceButton));
            this.myNewSequenceNameInputField.setActive(false);
            this.myNewSequenceNameInputField.setActive(true);
            // The list starts empty; items appear only once a ClearRequestEvent triggers
            // BuildSequenceList.
            this.mySequenceContainer.ClearItems();
            this.listenEvents<ClearRequestEvent>(new EventCallback<ClearRequestEvent>(this.updateSequencePanel));
        }
        private void createSequenceTouch(NIButtonBaseMesh button)
        {
            // Adds a sequence named by the input field's current text.
            this.myMeshAnimatorEditor.AddSequence(this.myNewSequenceNameInputField.getText(), true);
        }

        private void updateNewSequenceButton()
        {
            // Lowercases the text and keeps only a-z and 0-9, so "Walk Cycle 2" becomes
            // "walkcycle2".
            this.myNewSequenceNameInputField.setText(Regex.Replace(this.myNewSequenceNameInputField.getText().ToLower(), "[^a-z0-9]", string.Empty));
        }

        public List<CheckboxListItem> GetSequenceItems()
        {
            return this.mySequenceItems;
        }

        public void BuildSequenceList()
        {
            // A single SelectAllContext is shared by every item built in this pass, so all their
            // listeners reach the same owner and animator.
            SequencesWindow.SelectAllContext selectAllContext = new SequencesWindow.SelectAllContext();
            selectAllContext.Owner = this;
            // Old items are destroyed before the animator is read again, so a null animator leaves
            // the list empty.
            this.ClearSequenceList();
            selectAllContext.meshAnimator = this.myMeshAnimatorEditor.GetMainMeshAnimator();
            bool flag = selectAllContext.meshAnimator != null;
            if (flag)
            {
                ActionList<Str> sequences = selectAllContext.meshAnimator.getSequences();
                for (int i = 0; i < sequences.size(); i++)
                {
                    SequencesWindow.SequenceItemContext sequenceContext = new SequencesWindow.SequenceItemContext();
                    sequenceContext.SelectAllContext = selectAllContext;
                    sequenceContext.sequenceItem = GameContext.windowManager.createAsControl<CheckboxListItem>("SequenceListItem");
                    sequenceContext.sequenceItem.loadFromFile(SequencesWindow.strSequenceItemPath);
                    sequenceContext.sequenceItem.SetItemText(sequences.get(i));
                    // Every new item starts selected for key framing, which matches the select-all
                    // checkbox being checked below.
                    sequenceContext.sequenceItem.SetSelectChecked(true);
                    sequenceContext.sequenceItem.SelectCheckbox().addListener(new NIButtonBase.onButtonPressed(sequenceContext.OnSequenceCheckToggled));
                    sequenceContext.sequenceItem.MainCheckbox().addListener(new NIButtonBase.onButtonPressed(sequenceContext.OnSequenceItemSelected));
                    // The animator's current sequence gets its main checkbox checked and sets
                    // isSequenceSelected.
                    bool flag2 = sequenceContext.SelectAllContext.meshAnimator.getCurrentSequenceName(false) == sequences.get(i);
                    if (flag2)
                    {
                        sequenceContext.sequenceItem.MainCheckbox().setChecked(true);
                        this.isSequenceSelected = true;
                    }
                    this.mySequenceItems.Add(sequenceContext.sequenceItem);
                    // Only sequence items enter the container, at height 0.45; camera items enter
                    // later when a sequence is expanded.
                    this.mySequenceContainer.AddItem(sequenceContext.sequenceItem, 0.45f);
                    ActionList<ni.animation.mesh.Sequence> myCameras = sequenceContext.SelectAllContext.meshAnimator.getSequence(sequences.get(i)).myCameras;
                    bool flag3 = myCameras != null;
                    if (flag3)
                    {
                        for (int j = 0; j < myCameras.size(); j++)
                        {
                            SequencesWindow.CameraItemContext cameraContext = new SequencesWindow.CameraItemContext();
                            cameraContext.SequenceContext = sequenceContext;
                            cameraContext.cameraItem = GameContext.windowManager.createAsControl<CheckboxListItem>("CameraListItem");
                            cameraContext.cameraItem.loadFromFile(SequencesWindow.strCameraItemPath);
                            // Camera items are labeled by their index, 0 to count minus 1, and
                            // that index is what setCameraIndex later receives.
                            cameraContext.cameraItem.SetItemText(Str.create(j.ToString()));
                            cameraContext.cameraItem.SetSelectChecked(true);
                            // Camera items start hidden and become children of the sequence item
                            // rather than entries of the container.
                            cameraContext.cameraItem.setActive(false);
                            cameraContext.cameraIndex = j;
                            cameraContext.cameraItem.SelectCheckbox().addListener(new NIButtonBase.onButtonPressed(cameraContext.OnCameraCheckToggled));
                            cameraContext.cameraItem.MainCheckbox().addListener(new NIButtonBase.onButtonPressed(cameraContext.OnCameraItemSelected));
                            cameraContext.SequenceContext.sequenceItem.AddChild((TreeListItem)cameraContext.cameraItem);
                        }
                    }
                    sequenceContext.sequenceItem.DropdownCheckbox().addListener(new NIButtonBase.onButtonPressed(sequenceContext.OnSequenceExpandToggled));
                }
                this.mySelectAllCheckbox.setChecked(true);
                // The select-all listener is registered only when an animator exists.
                this.mySelectAllCheckbox.addListener(new NIButtonBase.onButtonPressed(selectAllContext.OnSelectAllToggled));
            }
        }

        /// <summary>The sequences checked for key framing.</summary>
        public List<CheckboxListItem> getSelectedFrames()
        {
            // An item counts when its GetTotalHeight() returns true.
            return this.mySequenceItems.FindAll(item => item.GetTotalHeight());
        }

        /// <summary>Checks every sequence and camera for key framing.</summary>
        public void selectAll()
        {
            this.mySelectAllCheckbox.setChecked(true);
            // OnSelectAllToggled reads only Owner, so this fresh context needs no animator.
            new SequencesWindow.SelectAllContext { Owner = this }.OnSelectAllToggled(this.mySelectAllCheckbox);
        }

        /// <summary>
        /// Clears the main checkbox of every sequence and camera and leaves the select checkboxes
        /// as they are.
        /// </summary>
        public void DeselectAll()
        {
            for (int i = 0; i < this.mySequenceItems.Count; i++)
            {
                this.mySequenceItems[i].SetMainChecked(false);
                List<TreeListItem> list = ((TreeListItem)this.mySequenceItems[i]).GetChildren();
                for (int j = 0; j < list.Count; j++)
                {
                    ((CheckboxListItem)list[j]).SetMainChecked(false);
                }
            }
        }

        /// <summary>
        /// The container is cleared first; then each sequence's camera children are destroyed and
        /// its child list emptied before the sequence item itself is destroyed.
        /// </summary>
        public void ClearSequenceList()
        {
            this.mySequenceContainer.ClearItems();
            for (int i = 0; i < this.mySequenceItems.Count; i++)
            {
                List<TreeListItem> list = ((TreeListItem)this.mySequenceItems[i]).GetChildren();
                for (int j = 0; j < list.Count; j++)
                {
                    list[j].destroy();
                }
                list.Clear();
                this.mySequenceItems[i].destroy();
            }
            this.mySequenceItems.Clear();
        }

        private void updateSequencePanel(ClearRequestEvent clearEvent)
        {
            this.BuildSequenceList();
        }

        private static readonly Str strSequenceItemPath = Str.create("Data/Windows/MAEditorComponents/SequenceItem");

        private static readonly Str strCameraItemPath = Str.create("Data/Windows/MAEditorComponents/CameraItem");

        private static readonly Str strNewSequenceName = Str.create("newSequence");

        public bool isSequenceSelected;

        public InputFieldObject myNewSequenceNameInputField;

        private NIButtonMesh myNewSequenceButton;

        private CompositeAnimatorEditor myMeshAnimatorEditor;

        private ScrollableList mySequenceContainer;

        private NICheckbox mySelectAllCheckbox;

        private readonly List<CheckboxListItem> mySequenceItems = new List<CheckboxListItem>();
        private sealed class SelectAllContext
        {
            /// <summary>
            /// Copies the select-all state onto the select checkbox of every sequence and every
            /// camera.
            /// </summary>
            internal void OnSelectAllToggled(NIButtonBase button)
            {
                bool flag = this.Owner.mySelectAllCheckbox.isChecked();
                for (int i = 0; i < this.Owner.mySequenceItems.Count; i++)
                {
                    this.Owner.mySequenceItems[i].SetSelectChecked(flag);
                    List<TreeListItem> list = ((TreeListItem)this.Owner.mySequenceItems[i]).GetChildren();
                    for (int j = 0; j < list.Count; j++)
                    {
                        ((CheckboxListItem)list[j]).SetSelectChecked(flag);
                    }
                }
            }

            public SequencesWindow Owner;

            public MeshAnimator meshAnimator;
        }
        /// <summary>
        /// Holds one sequence item and the shared SelectAllContext for that item's listeners.
        /// </summary>
        private sealed class SequenceItemContext
        {
            public CheckboxListItem sequenceItem;
            internal void OnSequenceCheckToggled(NIButtonBase button)
            {
                // The sequence's select state, as reported by GetTotalHeight(), is pushed onto all
                // its camera items.
                bool flag = this.sequenceItem.GetTotalHeight();
                List<TreeListItem> list = ((TreeListItem)this.sequenceItem).GetChildren();
                for (int i = 0; i < list.Count; i++)
                {
                    ((CheckboxListItem)list[i]).SelectCheckbox().setChecked(flag);
                }
            }

            internal void OnSequenceItemSelected(NIButtonBase button)
            {
                // Order matters: refresh, force the sequence, set frame 0, then clear all main
                // checkboxes so that only this one ends up checked before listeners are told.
                this.SelectAllContext.Owner.myMeshAnimatorEditor.OnEditorRefresh();
                this.SelectAllContext.meshAnimator.setSequence(this.sequenceItem.GetItemText(), SequenceSwitchType.Force);
                this.SelectAllContext.Owner.isSequenceSelected = true;
                this.SelectAllContext.Owner.myMeshAnimatorEditor.SetFrame(0);
                this.SelectAllContext.Owner.DeselectAll();
                this.sequenceItem.SetMainChecked(true);
                GameContext.eventRouter.fireEvent<SequenceChangedEvent>(new SequenceChangedEvent());
            }

            internal void OnSequenceExpandToggled(NIButtonBase button)
            {
                bool flag = this.sequenceItem.GetItemHeight();
                if (flag)
                {
                    // The children go just below the sequence and are inserted in reverse at the
                    // same index. For a sequence at index 3 with cameras 0, 1 and 2, the cameras
                    // end up at indexes 4, 5 and 6 in their own order.
                    int num = this.SelectAllContext.Owner.mySequenceContainer.IndexOfItem(this.sequenceItem) + 1;
                    List<TreeListItem> list = ((TreeListItem)this.sequenceItem).GetChildren();
                    for (int i = list.Count - 1; i >= 0; i--)
                    {
                        this.SelectAllContext.Owner.mySequenceContainer.InsertItem(num, list[i], 0.45f);
                    }
                }
                else
                {
                    // Collapsing removes the camera items from the container but keeps them as
                    // children for the next expand.
                    List<TreeListItem> list2 = ((TreeListItem)this.sequenceItem).GetChildren();
                    for (int j = 0; j < list2.Count; j++)
                    {
                        this.SelectAllContext.Owner.mySequenceContainer.RemoveItem(list2[j]);
                    }
                }
            }

            public SequencesWindow.SelectAllContext SelectAllContext;
        }

        /// <summary>
        /// Holds one camera item, its index within the sequence and its parent sequence context.
        /// </summary>
        private sealed class CameraItemContext
        {
            public CheckboxListItem cameraItem;
            public int cameraIndex;
            public SequencesWindow.SequenceItemContext SequenceContext;
            internal void OnCameraCheckToggled(NIButtonBase button)
            {
                // Checking a camera always selects its sequence. Unchecking one re-selects the
                // sequence only if any camera is still checked; with two cameras where only this
                // one was checked, the sequence ends up unselected.
                bool flag = this.cameraItem.GetTotalHeight();
                bool flag2 = flag;
                if (flag2)
                {
                    this.SequenceContext.sequenceItem.SetSelectChecked(true);
                }
                else
                {
                    List<TreeListItem> list = ((TreeListItem)this.SequenceContext.sequenceItem).GetChildren();
                    for (int i = 0; i < list.Count; i++)
                    {
                        flag = flag || ((CheckboxListItem)list[i]).GetTotalHeight();
                    }
                    this.SequenceContext.sequenceItem.SetSelectChecked(flag);
                }
            }

            internal void OnCameraItemSelected(NIButtonBase button)
            {
                this.SequenceContext.SelectAllContext.Owner.myMeshAnimatorEditor.OnEditorRefresh();
                // The sequence is forced before the camera index is set, so the index applies to
                // the newly chosen sequence.
                this.SequenceContext.SelectAllContext.meshAnimator.setSequence(this.SequenceContext.sequenceItem.GetItemText(), SequenceSwitchType.Force);
                this.SequenceContext.SelectAllContext.meshAnimator.setCameraIndex(this.cameraIndex);
                // A camera choice clears isSequenceSelected, unlike choosing a sequence.
                this.SequenceContext.SelectAllContext.Owner.isSequenceSelected = false;
                this.SequenceContext.SelectAllContext.Owner.myMeshAnimatorEditor.SetFrame(0);
                this.SequenceContext.SelectAllContext.Owner.DeselectAll();
                this.cameraItem.SetMainChecked(true);
                GameContext.eventRouter.fireEvent<SequenceChangedEvent>(new SequenceChangedEvent());
            }
        }
    }
}
