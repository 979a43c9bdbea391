/*
 * A property panel that, when created, builds four hidden child panels for sequence parts, the
 * mesh animator component, the renderer and the transform. It rebuilds its property list when a
 * component is folded or unfolded and when a BaseObjectEvent arrives. Reset takes the editor's
 * selected or main entity and shows its mesh animator. It adds the transform and renderer panels
 * only when they accept that entity, and it disables every property while the editor has an active
 * frame. Dragging moves the window horizontally between the camera's top-left and top-right x, and
 * the title text can be copied to the system clipboard.
 */
using ni.game.based.text;
using ni.game.based;
using ni.utils.str;
using ni.utils;
using ni.game.based.ui;
using ni.events;
using UnityEngine;
using ni;
using ni.animation.mesh;
using ni.camera;
using Tweening;
using App;
using Editor;
using EditorEvents;
using EditorEvents2;
using EditorPanels;

namespace EditorWindows
{
    public class AdditionalWindow : PropertyListPanel
    {
        protected override void onCreated()
        {
            // The base setup runs first, so the named children looked up below already exist.
            base.onCreated();
            this.myMeshAnimatorEditor = DebugTools.GetMeshAnimatorEditor();
            // Each child panel is created, attached at the local origin and hidden; Reset adds the
            // transform and renderer panels back as properties when they accept the entity.
            this.myMeshAnimatorSequencePartsWindow = BaseObject.createObject<SequencePartsWindow>(null, true);
            this.addChild(this.myMeshAnimatorSequencePartsWindow, Vector3.zero, false);
            this.myMeshAnimatorSequencePartsWindow.setActive(false);
            this._myMeshAnimatorComponentWindow = BaseObject.createObject<MeshAnimatorComponentWindow>(null, true);
            this.addChild(this._myMeshAnimatorComponentWindow, Vector3.zero, false);
            this._myMeshAnimatorComponentWindow.setActive(false);
            this.myRendererComponentPanel = BaseObject.createObject<RendererEditorPanel>(null, true);
            this.addChild(this.myRendererComponentPanel, Vector3.zero, false);
            this.myRendererComponentPanel.setActive(false);
            this.myTransformPropertiesPanel = BaseObject.createObject<TransformEditorPanel>(null, true);
            this.addChild(this.myTransformPropertiesPanel, Vector3.zero, false);
            this.myTransformPropertiesPanel.setActive(false);
            // The copy button is optional; without a child of this name no listener is added.
            NIButton childByName = this.getChildByName<NIButton>("CopyToClipboardButton");
            bool flag = childByName != null;
            if (flag)
            {
                childByName.addListener(new NIButtonBase.onButtonPressed(this.copyToClipboard));
            }
            // All three events lead to Reset, so the panel rebuilds itself on fold, unfold or
            // object change.
            this.listenEvents<ComponentFoldedEvent>(new EventCallback<ComponentFoldedEvent>(this.editObjectEventHandler));
            this.listenEvents<ComponentUnfoldedEvent>(new EventCallback<ComponentUnfoldedEvent>(this.selectCharSpot));
            this.listenEvents<BaseObjectEvent>(new EventCallback<BaseObjectEvent>(this.updateMeshAnimatorComponent));
        }

        private void copyToClipboard(NIButtonBase button)
        {
            TextObjectTMP childByName = this.getChildByName<TextObjectTMP>("TitleText");
            bool flag = childByName != null;
            if (flag)
            {
                GUIUtility.systemCopyBuffer = childByName.getText();
            }
        }

        private void editObjectEventHandler(ComponentFoldedEvent componentEvent)
        {
            this.Reset();
        }

        private void selectCharSpot(ComponentUnfoldedEvent componentEvent)
        {
            this.Reset();
        }

        private void updateMeshAnimatorComponent(BaseObjectEvent objectEvent)
        {
            this.Reset();
        }

        public override void ClearProperties()
        {
            base.ClearProperties();
            // Besides the base properties, the title text is emptied.
            this.setTextAsIs("TitleText", string.Empty);
        }

        public override void Reset()
        {
            base.Reset();
            // Sets the inherited myCurrentComponentY back to 4.3 before any property is added
            // again.
            this.myCurrentComponentY = 4.3f;
            Entity entity = DebugTools.GetMeshAnimatorEditor().GetSelectedOrMainEntity();
            bool flag = entity != null;
            if (flag)
            {
                this._myMeshAnimatorComponentWindow.ShowMeshAnimator(entity.GetComponent<Editor.MeshAnimationComponent>(Editor.MeshAnimationComponent.index).Animator());
            }
            // Because of the short-circuit, BindEntity runs only for a non-null entity, and its
            // result decides whether the panel is added.
            bool flag2 = entity != null && this.myTransformPropertiesPanel.BindEntity(entity);
            if (flag2)
            {
                this.AddProperty(this.myTransformPropertiesPanel);
            }
            // PopulateFromEntity is likewise called only with an entity, and the panel is added
            // only when it returns true.
            bool flag3 = entity != null && this.myRendererComponentPanel.PopulateFromEntity(entity);
            if (flag3)
            {
                this.AddProperty(this.myRendererComponentPanel);
            }
            // While the editor has an active frame, every property is disabled.
            this.SetAllEnabled(!this.myMeshAnimatorEditor.HasActiveFrame());
        }

        public void updateTransformProperty()
        {
            bool flag = this.myTransformPropertiesPanel != null;
            if (flag)
            {
                this.myTransformPropertiesPanel.updatePosition();
            }
        }

        protected override void onDrag(Vector3 previousPosition, Vector3 screenPosition)
        {
            float x = GameContext.getCamera().ScreenToWorldPoint(screenPosition).x;
            // Clamps the pointer's world x to the camera's horizontal span; with a right top x of
            // 8, a pointer at 9.5 places the window at 8.
            bool flag = x > CameraUtils.getRightTopPoint().x;
            if (flag)
            {
                x = CameraUtils.getRightTopPoint().x;
            }
            else
            {
                bool flag2 = x < CameraUtils.getLeftTopPoint().x;
                if (flag2)
                {
                    x = CameraUtils.getLeftTopPoint().x;
                }
            }
            base.transform.position = ComponentUtils.WithX(base.transform.position, x);
            // The clamped x is saved under AdditionalWindowPositionX.
            LevelEditorConfig.SetFloat("AdditionalWindowPositionX", x, true);
        }

        private CompositeAnimatorEditor myMeshAnimatorEditor;

        private SequencePartsWindow myMeshAnimatorSequencePartsWindow;

        private MeshAnimatorComponentWindow _myMeshAnimatorComponentWindow;

        private RendererEditorPanel myRendererComponentPanel;

        private TransformEditorPanel myTransformPropertiesPanel;
    }
}
