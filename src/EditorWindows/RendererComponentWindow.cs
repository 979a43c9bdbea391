/*
 * A properties panel that edits the renderer holder of a selected entity: hue, saturation,
 * lightness and alpha, an RGB tint with its strength, and tiling scale. LoadRendererState binds
 * the window to an entity's holder and fills the controls from it. After that, each change handler
 * rebuilds a full vector from its own new value and the other controls' current values, writes it
 * to the holder and refreshes the shader. Until a holder is bound, or after reset, the spin and
 * tiling handlers do nothing. A color picker opened from the panel writes its result back through
 * onSetCallback to both the holder and the RGB controls.
 */
using ni.game.based.ui;
using ni.utils.str;
using ni.game.based;
using UnityEngine;
using ni.animation;
using ni.ui;
using App;
using Editor;
using EditorEvents;
using Tweening;

namespace EditorWindows
{
    public class RendererComponentWindow : PropertiesWindowBase
    {
        private static readonly Str strEditorMeshAnimatorComponentPanelPath = Str.create("Data/Windows/EditorRendererComponentPanel");

        private NISpinControl myHueSpinControl;
        private NISpinControl mySaturationSpinControl;
        private NISpinControl myLightnessSpinControl;

        private NISpinControl myAlphaSpinControl;

        /// <summary>
        /// RGB channel and tint strength controls, shown at 255 and 100 times the holder's values
        /// by the conversions in this class.
        /// </summary>
        private NISpinControl myRedSpinControl;
        private NISpinControl myGreenSpinControl;
        private NISpinControl myBlueSpinControl;
        private NISpinControl myRGBTintSpinControl;
        private NIButton myColorPickerButton;

        private NICheckbox myEnableTilingCheckbox;
        private NISpinControl myTilingScaleXSpinControl;
        private NISpinControl myTilingScaleYSpinControl;

        /// <summary>
        /// Static, so one picker instance is shared by every window of this type; reset destroys it
        /// and clears the field.
        /// </summary>
        private static PrefabObject myColorPicker;
        
        /// <summary>
        /// Set together by LoadRendererState and cleared together by reset. A null holder is what
        /// stops the spin and tiling handlers.
        /// </summary>
        private BaseObject myCurrentBaseObject;
        private RendererHolder myCurrentRendererHolder;

        /// <summary>
        /// Each of these three overrides returns a fixed key string that is distinct for this
        /// window.
        /// </summary>
        public override string PositionXKey()
        {
            return "RendererComponentWindowX";
        }
        
        public override string PositionYKey()
        {
            return "RendererComponentWindowY";
        }
        
        public override string ActiveKey()
        {
            return "RendererComponentWindowActive";
        }

        /// <summary>
        /// Controls are looked up by name before any handler is attached. The picker button's
        /// listeners are removed first, so running onCreated again still leaves exactly one
        /// openColorPickerWindow listener on it.
        /// </summary>
        protected override void onCreated()
        {
            base.onCreated();

            myHueSpinControl            = getChildByName<NISpinControl>("HueSpinControl");
            mySaturationSpinControl     = getChildByName<NISpinControl>("SaturationSpinControl");
            myLightnessSpinControl      = getChildByName<NISpinControl>("LightnessSpinControl");

            myAlphaSpinControl          = getChildByName<NISpinControl>("AlphaSpinControl");
            
            myRedSpinControl            = getChildByName<NISpinControl>("RedSpinControl");
            myGreenSpinControl          = getChildByName<NISpinControl>("GreenSpinControl");
            myBlueSpinControl           = getChildByName<NISpinControl>("BlueSpinControl");
            myRGBTintSpinControl        = getChildByName<NISpinControl>("RGBAlphaSpinControl");
            myColorPickerButton         = getChildByName<NIButton>("ColorPickerButton");
                
            myEnableTilingCheckbox      = getChildByName<NICheckbox>("EnableTilingCheckbox");
            myTilingScaleXSpinControl   = getChildByName<NISpinControl>("TilingScaleXSpinControl");
            myTilingScaleYSpinControl   = getChildByName<NISpinControl>("TilingScaleYSpinControl");
            
            myHueSpinControl.setOnValueChangeDelegate(onHueValueChange);
            mySaturationSpinControl.setOnValueChangeDelegate(onSaturationValueChange);
            myLightnessSpinControl.setOnValueChangeDelegate(onLightnessValueChange);
            
            myAlphaSpinControl.setOnValueChangeDelegate(onAlphaValueChange);
            
            myRedSpinControl.setOnValueChangeDelegate(onRedValueChange);
            myGreenSpinControl.setOnValueChangeDelegate(onGreenValueChange);
            myBlueSpinControl.setOnValueChangeDelegate(onBlueValueChange);
            myRGBTintSpinControl.setOnValueChangeDelegate(onRGBTintValueChange);
            myColorPickerButton.removeAllListeners();
            myColorPickerButton.addListener(openColorPickerWindow);

            myEnableTilingCheckbox.addListener(enableTilingBtnPressed);
            myTilingScaleXSpinControl.setOnValueChangeDelegate(tilingScaleXValueChange);
            myTilingScaleYSpinControl.setOnValueChangeDelegate(tilingScaleYValueChange);
        }

        /// <summary>
        /// Drops the binding to the entity, so later spin and tiling changes no longer reach its
        /// renderer, and destroys any open picker.
        /// </summary>
        public override void reset()
        {
            base.reset();
            myCurrentBaseObject = null;
            myCurrentRendererHolder = null;
            if (myColorPicker != null)
            {
                myColorPicker.destroyPrefabInstance();
                myColorPicker = null;
            }
        }

        /// <summary>
        /// Returns false and keeps any earlier binding when the entity lacks a RendererComponent or
        /// ObjectTransform, or when either one has no base object or holder. Otherwise it binds
        /// both and copies the holder's state into the controls. HSBA values go through the
        /// NumericConversions helpers. RGB values are multiplied by 255 and the tint by 100, so a
        /// red of 0.5 shows as 127.5 and a tint of 0.3 shows as 30.
        /// </summary>
        public bool LoadRendererState(Entity e)
        {
            RendererComponent pMap = e.GetComponent<RendererComponent>(RendererComponent.index);
            ObjectTransform pBase = e.GetComponent<ObjectTransform>(ObjectTransform.index);
            if (pMap == null || pBase == null || pBase.GetBaseObject() == null || pMap.rendererHolder == null)
            {
                return false;
            }

            myCurrentBaseObject = pBase.GetBaseObject();
            myCurrentRendererHolder = pMap.rendererHolder;
            
            Vector4 hsba = myCurrentRendererHolder.getHSBA();
            myHueSpinControl.setValue(NumericConversions.RoundToInt(hsba.x), false);
            mySaturationSpinControl.setValue(NumericConversions.FloatToPercentInt(hsba.y), false);
            myLightnessSpinControl.setValue(NumericConversions.FloatToHundredthsInt(hsba.z), false);
            myAlphaSpinControl.setValue(NumericConversions.FloatToCentsInt(hsba.w), false);

            Vector4 rgbt = myCurrentRendererHolder.getRGBT();
            myRedSpinControl.setValue(rgbt.x*255f, false);
            myGreenSpinControl.setValue(rgbt.y*255f, false);
            myBlueSpinControl.setValue(rgbt.z*255f, false);
            myRGBTintSpinControl.setValue(rgbt.w*100f, false);
            
            myEnableTilingCheckbox.setChecked(myCurrentRendererHolder.isTiled());
            myTilingScaleXSpinControl.setValue(myCurrentRendererHolder.getTilingScaleX(), false);
            myTilingScaleYSpinControl.setValue(myCurrentRendererHolder.getTilingScaleY(), false);
            
            return true;
        }

        /// <summary>
        /// Spin controls are made read-only, while the picker button and the tiling checkbox are
        /// disabled instead.
        /// </summary>
        public override void SetComponentsReadOnly(bool pIsReadOnly)
        {
            base.SetComponentsReadOnly(pIsReadOnly);
            myHueSpinControl.setReadOnly(pIsReadOnly);
            mySaturationSpinControl.setReadOnly(pIsReadOnly);
            myLightnessSpinControl.setReadOnly(pIsReadOnly);
            
            myAlphaSpinControl.setReadOnly(pIsReadOnly);
            
            myRedSpinControl.setReadOnly(pIsReadOnly);
            myGreenSpinControl.setReadOnly(pIsReadOnly);
            myBlueSpinControl.setReadOnly(pIsReadOnly);
            myRGBTintSpinControl.setReadOnly(pIsReadOnly);
            myColorPickerButton.setEnabled(!pIsReadOnly);

            myEnableTilingCheckbox.setEnabled(!pIsReadOnly);
            myTilingScaleXSpinControl.setReadOnly(pIsReadOnly);
            myTilingScaleYSpinControl.setReadOnly(pIsReadOnly);
        }

        /// <summary>
        /// Each HSBA handler takes one channel from its argument and reads the other three from
        /// their spin controls, so all four channels are written together. An EditorEvent is fired
        /// after the shader update.
        /// </summary>
        private void onHueValueChange(float pValue)
        {
            if (myCurrentRendererHolder != null)
            {
                // The (int) casts truncate toward zero, so a spin value of 12.7 becomes 12 before
                // conversion.
                float hue = NumericConversions.IntToFloat((int)pValue);
                float sat = NumericConversions.HundredthsToFloat((int) mySaturationSpinControl.getValue());
                float brh = NumericConversions.CentsToFloat((int) myLightnessSpinControl.getValue());
                float alpha = NumericConversions.PercentToFloat((int) myAlphaSpinControl.getValue());
                myCurrentRendererHolder.setHSBA(new Vector4(hue, sat, brh, alpha));
                myCurrentRendererHolder.updateShader();
                
                GameContext.eventRouter.fireEvent(new EditorEvent());
            }
        }

        private void onSaturationValueChange(float pValue)
        {
            if (myCurrentRendererHolder != null)
            {
                float hue = NumericConversions.IntToFloat((int) myHueSpinControl.getValue());
                float sat = NumericConversions.HundredthsToFloat((int) pValue);
                float brh = NumericConversions.CentsToFloat((int) myLightnessSpinControl.getValue());
                float alpha = NumericConversions.PercentToFloat((int) myAlphaSpinControl.getValue());
                myCurrentRendererHolder.setHSBA(new Vector4(hue, sat, brh, alpha));
                myCurrentRendererHolder.updateShader();
                
                GameContext.eventRouter.fireEvent(new EditorEvent());
            }
        }

        private void onLightnessValueChange(float pValue)
        {
            if (myCurrentRendererHolder != null)
            {
                float hue = NumericConversions.IntToFloat((int) myHueSpinControl.getValue());
                float sat = NumericConversions.HundredthsToFloat((int) mySaturationSpinControl.getValue());
                float brh = NumericConversions.CentsToFloat((int) pValue);
                float alpha = NumericConversions.PercentToFloat((int) myAlphaSpinControl.getValue());
                myCurrentRendererHolder.setHSBA(new Vector4(hue, sat, brh, alpha));
                myCurrentRendererHolder.updateShader();
                
                GameContext.eventRouter.fireEvent(new EditorEvent());
            }
        }
        
        private void onAlphaValueChange(float pValue)
        {
            if (myCurrentRendererHolder != null)
            {
                float hue = NumericConversions.IntToFloat((int) myHueSpinControl.getValue());
                float sat = NumericConversions.HundredthsToFloat((int) mySaturationSpinControl.getValue());
                float brh = NumericConversions.CentsToFloat((int) myLightnessSpinControl.getValue());
                float alpha = NumericConversions.PercentToFloat((int) pValue);
                myCurrentRendererHolder.setHSBA(new Vector4(hue, sat, brh, alpha));
                myCurrentRendererHolder.updateShader();
                
                GameContext.eventRouter.fireEvent(new EditorEvent());
            }
        }
        
        /// <summary>
        /// The tint handlers divide colour channels by 255 and strength by 100: spin values 255,
        /// 128, 0 and 50 give (1, about 0.502, 0, 0.5). Unlike the HSBA handlers, they fire no
        /// EditorEvent.
        /// </summary>
        private void onRedValueChange(float pValue)
        {
            if (myCurrentRendererHolder != null)
            {
                float red = pValue / 255f;
                float green = myGreenSpinControl.getValue() / 255f;
                float blue = myBlueSpinControl.getValue() / 255f;
                float alpha = myRGBTintSpinControl.getValue() / 100f;
                myCurrentRendererHolder.setRGBT(new Vector4(red, green, blue, alpha));
                myCurrentRendererHolder.updateShader();
            }
        }
        
        private void onGreenValueChange(float pValue)
        {
            if (myCurrentRendererHolder != null)
            {
                float red = myRedSpinControl.getValue() / 255f;
                float green = pValue / 255f;
                float blue = myBlueSpinControl.getValue() / 255f;
                float alpha = myRGBTintSpinControl.getValue() / 100f;
                myCurrentRendererHolder.setRGBT(new Vector4(red, green, blue, alpha));
                myCurrentRendererHolder.updateShader();
            }
        }
        
        private void onBlueValueChange(float pValue)
        {
            if (myCurrentRendererHolder != null)
            {
                float red = myRedSpinControl.getValue() / 255f;
                float green = myGreenSpinControl.getValue() / 255f;
                float blue = pValue / 255f;
                float alpha = myRGBTintSpinControl.getValue() / 100f;
                myCurrentRendererHolder.setRGBT(new Vector4(red, green, blue, alpha));
                myCurrentRendererHolder.updateShader();
            }
        }
        
        private void onRGBTintValueChange(float pValue)
        {
            if (myCurrentRendererHolder != null)
            {
                float red = myRedSpinControl.getValue() / 255f;
                float green = myGreenSpinControl.getValue() / 255f;
                float blue = myBlueSpinControl.getValue() / 255f;
                float alpha = pValue / 100f;
                myCurrentRendererHolder.setRGBT(new Vector4(red, green, blue, alpha));
                myCurrentRendererHolder.updateShader();
            }
        }
        
        /// <summary>
        /// Starts the picker from the current spin values, using the same 255 and 100 scales, and
        /// stores it in the shared static field so reset can destroy it.
        /// </summary>
        private void openColorPickerWindow(NIButtonBase pButton)
        {
            Color rgba = new Color(myRedSpinControl.getValue() / 255f,
                myGreenSpinControl.getValue() / 255f,
                myBlueSpinControl.getValue() / 255f,
                myRGBTintSpinControl.getValue() / 100f);
            myColorPicker = ColorPickerWindow.create(rgba, onSetCallback);
        }
        
        /// <summary>
        /// Writes the picked colour to the holder first, then mirrors it onto the spin controls
        /// with the inverse scales: a green of 0.2 becomes 51 and an alpha of 0.75 becomes 75.
        /// </summary>
        private void onSetCallback(Color rgba)
        {
            myCurrentRendererHolder.setRGBT(new Vector4(rgba.r, rgba.g, rgba.b, rgba.a));
            myCurrentRendererHolder.updateShader();
            
            myRedSpinControl.setValue(rgba.r*255f, false);
            myGreenSpinControl.setValue(rgba.g*255f, false);
            myBlueSpinControl.setValue(rgba.b*255f, false);
            myRGBTintSpinControl.setValue(rgba.a*100f, false);
        }
        
        /// <summary>
        /// Toggling tiling also refreshes the base object's collider, which the scale handlers do
        /// not do.
        /// </summary>
        private void enableTilingBtnPressed(NIButtonBase pButton)
        {
            ApplyTiling();
            if (myCurrentBaseObject != null)
            {
                myCurrentBaseObject.updateCollider();
            }
        }
        
        private void tilingScaleXValueChange(float pValue)
        {
            ApplyTiling();
        }
        
        private void tilingScaleYValueChange(float pValue)
        {
            ApplyTiling();
        }

        /// <summary>
        /// Reads the checkbox state at call time. When checked, both scale values are applied; when
        /// unchecked, tiling is reset and the scales are ignored. The shader is refreshed in both
        /// cases, and nothing happens while no holder is bound.
        /// </summary>
        public void ApplyTiling()
        {
            if (myCurrentRendererHolder != null)
            {
                if (myEnableTilingCheckbox.isChecked())
                {
                    myCurrentRendererHolder.tiling(myTilingScaleXSpinControl.getValue(), myTilingScaleYSpinControl.getValue());
                }
                else
                {
                    myCurrentRendererHolder.resetTiling();
                }

                myCurrentRendererHolder.updateShader();
            }
        }
    }
}
