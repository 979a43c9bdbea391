/*
 * Opens a color picker from a prefab, places it at the UI canvas origin and returns it, so the
 * caller can destroy it. Clicking the title's ColorImage destroys the instance. Every text change
 * in ColorField is parsed into a Color and passed to onColorChanged.
 */
using Audio;
using ni.game.based;
using ni.serialization;
using ni.ui.std;
using ni.utils.str;
using Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ni.ui
{
    public static class ColorPickerWindow
    {
        public static PrefabObject create(Color color, ColorHandler onColorChanged)
        {
            PrefabObject prefabObject = BaseObject.createObject<PrefabObject>();
            prefabObject.myResPath = Str.create("Prefabs/ColorPicker");
            prefabObject.createPrefab();
            prefabObject.transform.parent = UIHelper.getOrCreateCanvas().transform;
            prefabObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            ComponentUtils.getOrCreateComponent<ClickAction>(ComponentUtils.findChild(ComponentUtils.findChild(prefabObject.transform, "TitleContainer").transform, "ColorImage")).addClickDelegate(() => prefabObject.destroyPrefabInstance());
            Transform transform = ComponentUtils.findChild(prefabObject.transform, "ColorField");
            InputField component1 = transform.GetComponent<InputField>();
            component1.onValueChanged.AddListener((string ev) =>
            {
                // The null check runs on each change, so the picker also works without a callback.
                if (onColorChanged == null)
                    return;
                Color color1 = SerializerHelper.colorFromString(component1.text);
                onColorChanged(color1);
            });
            Collections.HexColorField component2 = transform.GetComponent<Collections.HexColorField>();
            string str = SerializerHelper.stringFromColor(color);
            // The initial color is written to both the input field and the hex field after the
            // change listener is attached.
            component1.text = str;
            component2.setHex(str);
            return prefabObject;
        }
    }
}
