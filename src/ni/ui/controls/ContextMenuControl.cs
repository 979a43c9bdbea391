using System.Collections.Generic;
using ni.animation;
using ni.game.based;
using ni.game.based.text;
using ni.utils.str;
using UnityEngine;

namespace ni.ui.controls
{
    /// <summary>A menu of checkbox items ("rcheck1" with its label), one under another.</summary>
    public class ContextMenuControl : BaseObject
    {
        private static readonly Str str_rcheck1 = Str.create("rcheck1");

        /// <summary>The gap between a checkbox and its label.</summary>
        private const float LABEL_GAP = 0.1f;

        private readonly List<CheckboxControl> myItems = new List<CheckboxControl>();

        protected override void onCreated()
        {
            base.onCreated();
            registerForUpdates();
        }

        /// <summary>Adds a checkbox item (named by its text) under the others; the listener (when given) hears of its presses.</summary>
        public CheckboxControl addCheckboxItem(string text, bool isChecked, ButtonBaseControl.onButtonPressed listener)
        {
            CheckboxControl checkbox = AnimatorRegistry.createFromResource<CheckboxControl>(str_rcheck1);
            checkbox.name = text;
            checkbox.initialize();
            checkbox.setChecked(isChecked);
            if (listener != null)
            {
                checkbox.addListener(listener);
            }
            TextObjectTMP label = createObject<TextObjectTMP>();
            label.name = "label";
            label.setTextAsIs(text);
            checkbox.addChild(label, new Vector3(checkbox.calculateMaxAABB().max.x + LABEL_GAP, 0f, 0f), false);
            addChild(checkbox, Vector3.zero, false);
            myItems.Add(checkbox);
            layout();
            return checkbox;
        }

        /// <summary>Puts the items one under another, from the menu's top (their transform data too, which places them each frame).</summary>
        public override void layout()
        {
            float y = 0f;
            foreach (CheckboxControl item in myItems)
            {
                Bounds bounds = item.calculateMaxAABB();
                Vector3 position = new Vector3(0f, y - bounds.max.y, item.transform.localPosition.z);
                item.transform.localPosition = position;
                item.TransformDataComponent.SetPosition(position);
                y -= bounds.size.y;
            }
        }
    }
}
