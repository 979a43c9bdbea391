/*
 * Binds a foldable editor panel to the renderer settings of one selected entity: color as HSBA and
 * as RGB plus tint, blending on/off with source and destination factors, and tiling scale.
 * onCreated builds the panel from a layout file and wires each control to a handler.
 * PopulateFromEntity must run next; it stores the entity's base object and renderer holder and
 * copies their values into the controls. Each handler then rebuilds the full value from all
 * related controls, writes it to the holder and calls updateShader. The color picker window is
 * held in a static field, so every instance shares it and reset destroys it.
 */
namespace EditorPanels
{
    using Tweening;
    using Contracts;
    using Collections;
    using EditorEvents;
    using Editor;
    using App;
    using Audio;
    using ni.game.based;
    using ni.game.based.ui;
    using ni.ui;
    using ni.utils.str;
    using UnityEngine;

    public class RendererEditorPanel : FoldableComponent
    {
        private NISpinControl myHueSpinControl;
        private NISpinControl mySaturationSpinControl;
        private NISpinControl myLightnessSpinControl;
        private NISpinControl myAlphaSpinControl;
        private NISpinControl myRedSpinControl;
        private NISpinControl myGreenSpinControl;
        private NISpinControl myBlueSpinControl;
        private NISpinControl myRGBTintSpinControl;
        private NIButton myColorPickerButton;
        private NICheckbox myBlendingCheckbox;
        private DropDownListMesh mySrcModeList;
        private DropDownListMesh myDstModeList;
        private NICheckbox myEnableTilingCheckbox;
        private NISpinControl myTilingScaleXSpinControl;
        private NISpinControl myTilingScaleYSpinControl;
        /// <summary>
        /// Static, so one picker reference is shared by all panel instances; opening the picker
        /// again replaces whatever reference was held.
        /// </summary>
        private static PrefabObject myColorPicker;
        /// <summary>
        /// Both references are set together by PopulateFromEntity and cleared together by reset;
        /// the color, blending and tiling handlers act on the stored holder.
        /// </summary>
        private BaseObject myCurrentBaseObject;
        private ni.animation.RendererHolder myCurrentRendererHolder;
        private static readonly Str strEditorMeshAnimatorComponentPanelPath = Str.create("Data/Windows/EditorRendererComponentPanel");

        protected override void onCreated()
        {
            // The layout is created, loaded and attached before base.onCreated and before any
            // control is looked up, because the child names used below come from that layout file.
            base.myComponentPanelName = "RendererComponent";
            base.myPanel = GameContext.windowManager.createAsControl<UIWindowBaseObject>(base.myComponentPanelName);
            base.myPanel.loadFromFile(strEditorMeshAnimatorComponentPanelPath);
            base.addChild(base.myPanel, new Vector3(), false);
            base.onCreated();
            this.myHueSpinControl = this.getChildByName<NISpinControl>("HueSpinControl");
            this.mySaturationSpinControl = this.getChildByName<NISpinControl>("SaturationSpinControl");
            this.myLightnessSpinControl = this.getChildByName<NISpinControl>("LightnessSpinControl");
            this.myAlphaSpinControl = this.getChildByName<NISpinControl>("AlphaSpinControl");
            this.myRedSpinControl = this.getChildByName<NISpinControl>("RedSpinControl");
            this.myGreenSpinControl = this.getChildByName<NISpinControl>("GreenSpinControl");
            this.myBlueSpinControl = this.getChildByName<NISpinControl>("BlueSpinControl");
            // In the layout this control is named RGBAlphaSpinControl; it shows the fourth RGBT
            // component, the tint, scaled by 100.
            this.myRGBTintSpinControl = this.getChildByName<NISpinControl>("RGBAlphaSpinControl");
            this.myColorPickerButton = this.getChildByName<NIButton>("ColorPickerButton");
            this.myBlendingCheckbox = this.getChildByName<NICheckbox>("BlendingCheckbox");
            this.mySrcModeList = this.getChildByName<DropDownListMesh>("SrcModeList");
            this.myDstModeList = this.getChildByName<DropDownListMesh>("DstModeList");
            this.myEnableTilingCheckbox = this.getChildByName<NICheckbox>("EnableTilingCheckbox");
            this.myTilingScaleXSpinControl = this.getChildByName<NISpinControl>("TilingScaleXSpinControl");
            this.myTilingScaleYSpinControl = this.getChildByName<NISpinControl>("TilingScaleYSpinControl");
            // Each spin control gets its own handler, but every handler reads its sibling controls
            // as well, so all of them must be looked up before any value changes.
            this.myHueSpinControl.setOnValueChangeDelegate(new NISpinControl.OnValueChangeDelegate(this.onHueChanged));
            this.mySaturationSpinControl.setOnValueChangeDelegate(new NISpinControl.OnValueChangeDelegate(this.onSaturationChanged));
            this.myLightnessSpinControl.setOnValueChangeDelegate(new NISpinControl.OnValueChangeDelegate(this.onLightnetssChanged));
            this.myAlphaSpinControl.setOnValueChangeDelegate(new NISpinControl.OnValueChangeDelegate(this.onAlphaChanged));
            this.myRedSpinControl.setOnValueChangeDelegate(new NISpinControl.OnValueChangeDelegate(this.onRedChanged));
            this.myGreenSpinControl.setOnValueChangeDelegate(new NISpinControl.OnValueChangeDelegate(this.onGreenChanged));
            this.myBlueSpinControl.setOnValueChangeDelegate(new NISpinControl.OnValueChangeDelegate(this.onBlueChanged));
            this.myRGBTintSpinControl.setOnValueChangeDelegate(new NISpinControl.OnValueChangeDelegate(this.onTintChaged));
            // Listeners are cleared before adding, so the button ends up with only this panel's
            // picker handler even if the layout attached others.
            this.myColorPickerButton.removeAllListeners();
            this.myColorPickerButton.addListener(new NIButtonBase.onButtonPressed(this.onColorPickerButtonPressed));
            this.myBlendingCheckbox.addListener(new NIButtonBase.onButtonPressed(this.onBlendingCheckboxPressed));
            // Both lists are filled from the same factor table; the selection handlers map the
            // chosen name back to an index with getFactorIndex.
            this.mySrcModeList.setOnSelectItemDelegate(new ActionCallback(this.onSrsModeItemSelected));
            this.myDstModeList.setOnSelectItemDelegate(new ActionCallback(this.onDstModeItemSelected));
            this.mySrcModeList.initialize(ni.animation.BlendingFactors.Factors);
            this.myDstModeList.initialize(ni.animation.BlendingFactors.Factors);
            this.myEnableTilingCheckbox.addListener(new NIButtonBase.onButtonPressed(this.onEnableTilingCheckboxPressed));
            this.myTilingScaleXSpinControl.setOnValueChangeDelegate(new NISpinControl.OnValueChangeDelegate(this.onTilingScaleXChanged));
            this.myTilingScaleYSpinControl.setOnValueChangeDelegate(new NISpinControl.OnValueChangeDelegate(this.onTilingScaleYChanged));
        }

        public override void reset()
        {
            // Dropping both references turns the handlers that check the holder for null into
            // no-ops until the next PopulateFromEntity.
            base.reset();
            this.myCurrentBaseObject = null;
            this.myCurrentRendererHolder = null;
            // The picker is static, so resetting any panel closes a picker window that any panel
            // opened.
            if (myColorPicker != null)
            {
                myColorPicker.destroyPrefabInstance();
                myColorPicker = null;
            }
        }

        /// <summary>
        /// Returns false when the entity lacks a RendererComponent, an ObjectTransform, a base
        /// object or a renderer holder, and in that case leaves the stored references untouched.
        /// Otherwise it stores them and returns true, even when the fold state keeps the controls
        /// from being refreshed.
        /// </summary>
        public bool PopulateFromEntity(Entity regData)
        {
            RendererComponent r = regData.GetComponent<RendererComponent>(RendererComponent.index);
            ObjectTransform v = regData.GetComponent<ObjectTransform>(ObjectTransform.index);
            if ((r == null) || ((v == null) || ((v.GetBaseObject() == null) || (r.rendererHolder == null))))
            {
                return false;
            }
            this.myCurrentBaseObject = v.GetBaseObject();
            this.myCurrentRendererHolder = r.rendererHolder;
            // When ApplyFoldState returns true the controls keep their current values; only the
            // references above change.
            if (!this.ApplyFoldState())
            {
                // HSBA components are turned into the integer scales the spin controls show, each
                // through its own NumericConversions helper.
                Vector4 hsba = this.myCurrentRendererHolder.getHSBA();
                this.myHueSpinControl.setValue(NumericConversions.RoundToInt(hsba.x), false);
                this.mySaturationSpinControl.setValue(NumericConversions.FloatToPercentInt(hsba.y), false);
                this.myLightnessSpinControl.setValue(NumericConversions.FloatToHundredthsInt(hsba.z), false);
                this.myAlphaSpinControl.setValue(NumericConversions.FloatToCentsInt(hsba.w), false);
                Vector4 rgbt = this.myCurrentRendererHolder.getRGBT();
                // Channels are shown as the stored value times 255 and the tint as the stored
                // value times 100, so a stored red of 0.5 shows as 127.5 and a tint of 0.25 shows
                // as 25.
                this.myRedSpinControl.setValue(rgbt.x * 255f, false);
                this.myGreenSpinControl.setValue(rgbt.y * 255f, false);
                this.myBlueSpinControl.setValue(rgbt.z * 255f, false);
                this.myRGBTintSpinControl.setValue(rgbt.w * 100f, false);
                this.myBlendingCheckbox.setChecked(this.myCurrentRendererHolder.IsBlending);
                // The stored factor indices are turned into names to select list items;
                // onSrsModeItemSelected and onDstModeItemSelected do the reverse.
                this.mySrcModeList.setSelectedItem(ni.animation.BlendingFactors.getFactorName(this.myCurrentRendererHolder.SrcMode));
                this.myDstModeList.setSelectedItem(ni.animation.BlendingFactors.getFactorName(this.myCurrentRendererHolder.DstMode));
                // The checkbox shows whether the holder is tiled; the scale controls are filled
                // whether or not tiling is on.
                this.myEnableTilingCheckbox.setChecked(this.myCurrentRendererHolder.isTiled());
                this.myTilingScaleXSpinControl.setValue(this.myCurrentRendererHolder.getTilingScaleX(), false);
                this.myTilingScaleYSpinControl.setValue(this.myCurrentRendererHolder.getTilingScaleY(), false);
            }
            return true;
        }

        /// <summary>
        /// The spin controls are made read-only and the picker button and tiling checkbox disabled
        /// together with the fold state; the blending checkbox and the two mode lists are not
        /// changed here.
        /// </summary>
        public override void OnFoldChanged(bool isReadOnly)
        {
            base.OnFoldChanged(isReadOnly);
            this.myHueSpinControl.setReadOnly(isReadOnly);
            this.mySaturationSpinControl.setReadOnly(isReadOnly);
            this.myLightnessSpinControl.setReadOnly(isReadOnly);
            this.myAlphaSpinControl.setReadOnly(isReadOnly);
            this.myRedSpinControl.setReadOnly(isReadOnly);
            this.myGreenSpinControl.setReadOnly(isReadOnly);
            this.myBlueSpinControl.setReadOnly(isReadOnly);
            this.myRGBTintSpinControl.setReadOnly(isReadOnly);
            this.myColorPickerButton.setEnabled(!isReadOnly);
            this.myEnableTilingCheckbox.setEnabled(!isReadOnly);
            this.myTilingScaleXSpinControl.setReadOnly(isReadOnly);
            this.myTilingScaleYSpinControl.setReadOnly(isReadOnly);
        }

        /// <summary>
        /// Rebuilds all four HSBA components: the argument supplies hue and the other three come
        /// from their spin controls, so the holder always receives a complete vector. Each value is
        /// cast to int before conversion, which drops any fraction.
        /// </summary>
        private void onHueChanged(float value)
        {
            if (this.myCurrentRendererHolder != null)
            {
                float x = NumericConversions.IntToFloat((int) value);
                float y = NumericConversions.HundredthsToFloat((int) this.mySaturationSpinControl.getValue());
                float z = NumericConversions.CentsToFloat((int) this.myLightnessSpinControl.getValue());
                float w = NumericConversions.PercentToFloat((int) this.myAlphaSpinControl.getValue());
                this.myCurrentRendererHolder.setHSBA(new Vector4(x, y, z, w));
                this.myCurrentRendererHolder.updateShader();
                // The HSBA handlers fire an EditorEvent after the shader update; the RGB and tint
                // handlers below do not.
                GameContext.eventRouter.fireEvent<EditorEvent>(new EditorEvent());
            }
        }

        /// <summary>
        /// Same as onHueChanged, except that saturation comes from the argument and hue is read
        /// from its control.
        /// </summary>
        private void onSaturationChanged(float value)
        {
            if (this.myCurrentRendererHolder != null)
            {
                float x = NumericConversions.IntToFloat((int) this.myHueSpinControl.getValue());
                float y = NumericConversions.HundredthsToFloat((int) value);
                float z = NumericConversions.CentsToFloat((int) this.myLightnessSpinControl.getValue());
                float w = NumericConversions.PercentToFloat((int) this.myAlphaSpinControl.getValue());
                this.myCurrentRendererHolder.setHSBA(new Vector4(x, y, z, w));
                this.myCurrentRendererHolder.updateShader();
                GameContext.eventRouter.fireEvent<EditorEvent>(new EditorEvent());
            }
        }

        /// <summary>
        /// Same as onHueChanged, except that lightness comes from the argument.
        /// </summary>
        private void onLightnetssChanged(float value)
        {
            if (this.myCurrentRendererHolder != null)
            {
                float x = NumericConversions.IntToFloat((int) this.myHueSpinControl.getValue());
                float y = NumericConversions.HundredthsToFloat((int) this.mySaturationSpinControl.getValue());
                float z = NumericConversions.CentsToFloat((int) value);
                float w = NumericConversions.PercentToFloat((int) this.myAlphaSpinControl.getValue());
                this.myCurrentRendererHolder.setHSBA(new Vector4(x, y, z, w));
                this.myCurrentRendererHolder.updateShader();
                GameContext.eventRouter.fireEvent<EditorEvent>(new EditorEvent());
            }
        }

        /// <summary>
        /// Same as onHueChanged, except that alpha comes from the argument.
        /// </summary>
        private void onAlphaChanged(float value)
        {
            if (this.myCurrentRendererHolder != null)
            {
                float x = NumericConversions.IntToFloat((int) this.myHueSpinControl.getValue());
                float y = NumericConversions.HundredthsToFloat((int) this.mySaturationSpinControl.getValue());
                float z = NumericConversions.CentsToFloat((int) this.myLightnessSpinControl.getValue());
                float w = NumericConversions.PercentToFloat((int) value);
                this.myCurrentRendererHolder.setHSBA(new Vector4(x, y, z, w));
                this.myCurrentRendererHolder.updateShader();
                GameContext.eventRouter.fireEvent<EditorEvent>(new EditorEvent());
            }
        }

        /// <summary>
        /// Builds the RGBT vector from the controls, dividing the channels by 255 and the tint by
        /// 100. For example, red 128, green 0, blue 255 and tint 50 give about (0.502, 0, 1, 0.5).
        /// </summary>
        private void onRedChanged(float value)
        {
            if (this.myCurrentRendererHolder != null)
            {
                float x = value / 255f;
                float y = this.myGreenSpinControl.getValue() / 255f;
                float z = this.myBlueSpinControl.getValue() / 255f;
                float w = this.myRGBTintSpinControl.getValue() / 100f;
                this.myCurrentRendererHolder.setRGBT(new Vector4(x, y, z, w));
                this.myCurrentRendererHolder.updateShader();
            }
        }

        /// <summary>
        /// Same as onRedChanged, except that green comes from the argument.
        /// </summary>
        private void onGreenChanged(float value)
        {
            if (this.myCurrentRendererHolder != null)
            {
                float x = this.myRedSpinControl.getValue() / 255f;
                float y = value / 255f;
                float z = this.myBlueSpinControl.getValue() / 255f;
                float w = this.myRGBTintSpinControl.getValue() / 100f;
                this.myCurrentRendererHolder.setRGBT(new Vector4(x, y, z, w));
                this.myCurrentRendererHolder.updateShader();
            }
        }

        /// <summary>
        /// Same as onRedChanged, except that blue comes from the argument.
        /// </summary>
        private void onBlueChanged(float value)
        {
            if (this.myCurrentRendererHolder != null)
            {
                float x = this.myRedSpinControl.getValue() / 255f;
                float y = this.myGreenSpinControl.getValue() / 255f;
                float z = value / 255f;
                float w = this.myRGBTintSpinControl.getValue() / 100f;
                this.myCurrentRendererHolder.setRGBT(new Vector4(x, y, z, w));
                this.myCurrentRendererHolder.updateShader();
            }
        }

        /// <summary>
        /// Same as onRedChanged, except that the tint comes from the argument and is divided by
        /// 100.
        /// </summary>
        private void onTintChaged(float value)
        {
            if (this.myCurrentRendererHolder != null)
            {
                float x = this.myRedSpinControl.getValue() / 255f;
                float y = this.myGreenSpinControl.getValue() / 255f;
                float z = this.myBlueSpinControl.getValue() / 255f;
                float w = value / 100f;
                this.myCurrentRendererHolder.setRGBT(new Vector4(x, y, z, w));
                this.myCurrentRendererHolder.updateShader();
            }
        }

        /// <summary>
        /// Opens a picker seeded with the current channel and tint values, using the same scaling
        /// the RGB handlers use. Picked colors come back through onColorChanged, and the window is
        /// stored in the static field so reset can destroy it.
        /// </summary>
        private void onColorPickerButtonPressed(NIButtonBase button)
        {
            myColorPicker = ColorPickerWindow.create(new Color(this.myRedSpinControl.getValue() / 255f, this.myGreenSpinControl.getValue() / 255f, this.myBlueSpinControl.getValue() / 255f, this.myRGBTintSpinControl.getValue() / 100f), new ColorHandler(this.onColorChanged));
        }

        /// <summary>
        /// Writes the picked color straight to the holder, with alpha used as the tint, then
        /// mirrors it into the spin controls scaled by 255 and 100 so they match what the RGB
        /// handlers would read.
        /// </summary>
        private void onColorChanged(Color color)
        {
            this.myCurrentRendererHolder.setRGBT(new Vector4(color.r, color.g, color.b, color.a));
            this.myCurrentRendererHolder.updateShader();
            this.myRedSpinControl.setValue(color.r * 255f, false);
            this.myGreenSpinControl.setValue(color.g * 255f, false);
            this.myBlueSpinControl.setValue(color.b * 255f, false);
            this.myRGBTintSpinControl.setValue(color.a * 100f, false);
        }

        /// <summary>
        /// Copies the checkbox state to the holder; the factor lists keep their selections whether
        /// blending is on or off.
        /// </summary>
        private void onBlendingCheckboxPressed(NIButtonBase button)
        {
            this.myCurrentRendererHolder.IsBlending = this.myBlendingCheckbox.isChecked();
            this.myCurrentRendererHolder.updateShader();
        }

        /// <summary>
        /// Looks up the chosen name in BlendingFactors and stores the resulting index as the source
        /// factor.
        /// </summary>
        private void onSrsModeItemSelected()
        {
            this.myCurrentRendererHolder.SrcMode = ni.animation.BlendingFactors.getFactorIndex(this.mySrcModeList.getSelectedItem());
            this.myCurrentRendererHolder.updateShader();
        }

        /// <summary>
        /// Same as onSrsModeItemSelected, but for the destination factor.
        /// </summary>
        private void onDstModeItemSelected()
        {
            this.myCurrentRendererHolder.DstMode = ni.animation.BlendingFactors.getFactorIndex(this.myDstModeList.getSelectedItem());
            this.myCurrentRendererHolder.updateShader();
        }

        /// <summary>
        /// Applies or clears tiling through GetWindowWidth, then refreshes the collider of the
        /// stored base object if there is one.
        /// </summary>
        private void onEnableTilingCheckboxPressed(NIButtonBase button)
        {
            this.GetWindowWidth();
            if (this.myCurrentBaseObject != null)
            {
                this.myCurrentBaseObject.updateCollider();
            }
        }

        /// <summary>
        /// Scale changes go through GetWindowWidth, so changing a scale while the tiling checkbox
        /// is unchecked resets tiling instead of applying the new scale.
        /// </summary>
        private void onTilingScaleXChanged(float value)
        {
            this.GetWindowWidth();
        }

        private void onTilingScaleYChanged(float value)
        {
            this.GetWindowWidth();
        }

        /// <summary>
        /// Applies the tiling state: when the checkbox is checked it tiles with both scales from
        /// the spin controls, and when it is unchecked it calls resetTiling. Either way the shader
        /// is updated. Does nothing without a stored holder.
        /// </summary>
        public void GetWindowWidth()
        {
            if (this.myCurrentRendererHolder != null)
            {
                if (this.myEnableTilingCheckbox.isChecked())
                {
                    this.myCurrentRendererHolder.tiling(this.myTilingScaleXSpinControl.getValue(), this.myTilingScaleYSpinControl.getValue());
                }
                else
                {
                    this.myCurrentRendererHolder.resetTiling();
                }
                this.myCurrentRendererHolder.updateShader();
            }
        }
    }
}
