/*
 * Edits the tags of the single selected entity through one text field. onCreated loads the layout
 * and binds the field to a shared static handler, which trims the typed text and stores it on the
 * selected entity's TagComponent. read fills the field from an entity's TagComponent.
 */
namespace EditorPanels
{
    using Tweening;
    using Contracts;
    using Collections;
    using EditorEvents;
    using Editor;
    using App;
    using ni.game.based;
    using ni.game.based.ui;
    using ni.ui;
    using ni.utils.str;
    using System;
    using UnityEngine;

    public class TagsEditorPanel : FoldableComponent
    {
        private NIEditBox myTagsInputField;
        private static readonly Str strEditorTagsPanelPath;

        static TagsEditorPanel()
        {
            strEditorTagsPanelPath = Str.create("Data/Windows/EditorTagsPanel");
        }

        protected override void onCreated()
        {
            base.myComponentPanelName = "TagsComponent";
            base.myPanel = GameContext.windowManager.createAsControl<UIWindowBaseObject>(base.myComponentPanelName);
            base.myPanel.loadFromFile(strEditorTagsPanelPath);
            base.addChild(base.myPanel, new Vector3(), false);
            base.onCreated();
            this.myTagsInputField = this.getChildByName<NIEditBox>("TagsInputField");
            // The delegate is created once and cached in the static field, so every panel instance
            // uses the same handler bound to the singleton Instance.
            this.myTagsInputField.setOnValueChangeDelegate(TagsInputHandler.ValueChangedHandler ?? (TagsInputHandler.ValueChangedHandler = new NIEditBox.OnValueChangeDelegate(TagsInputHandler.Instance.SetTags)));
        }

        /// <summary>
        /// Returns true without touching the field when ApplyFoldState returns true. Otherwise it
        /// checks the currently selected entity for a TagComponent but copies the tags from
        /// regData, and returns false when the selected entity has none.
        /// </summary>
        public bool read(Entity regData)
        {
            if (!this.ApplyFoldState())
            {
                ForwardingEntity c = SelectionManager.GetSingleSelected();
                if (c.GetComponent<TagComponent>(TagComponent.index) != null)
                {
                    this.myTagsInputField.setValue(regData.GetComponent<TagComponent>(TagComponent.index).myTags, true);
                    return true;
                }
                return false;
            }
            return true;
        }

        private sealed class TagsInputHandler
        {
            public static readonly TagsInputHandler Instance = new TagsInputHandler();
            public static NIEditBox.OnValueChangeDelegate ValueChangedHandler;

            /// <summary>
            /// Stores the trimmed text as the selected entity's tags. When GetSingleSelected
            /// returns null or the entity has no TagComponent, the typed text is discarded.
            /// </summary>
            internal void SetTags(string value)
            {
                ForwardingEntity c = SelectionManager.GetSingleSelected();
                if ((c != null) && c.HasIndex(TagComponent.index))
                {
                    c.GetComponent<TagComponent>(TagComponent.index).myTags = value.Trim();
                }
            }
        }
    }
}
