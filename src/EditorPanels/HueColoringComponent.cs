/*
 * Edits one HueChange entry of a ColoringEditorPanel through spin controls, color pickers and two
 * pipettes. Each control writes a single field of myHueChange and then asks the panel to reapply
 * the entry at myIndex. Fields are myHueRange x/y/z for from-hue, range and AA, and
 * myHueRangeColors x/y/z/w for to-hue, saturation, brightness and alpha. The pipettes sample the
 * hue of the texture pixel under the cursor through a repeating job, then commit it on a left
 * click. Only one pipette session is kept at a time.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using ni.ui;
using ni.ui.controls;
using ni.events;
using ni.game.spots;
using App;
using EditorWindows;
using Editor;
using ni.game.based;
using ni.utils;
using ni.animation;
using EditorEvents;
using ni.utils.str;
using ni.utils.color;
using Audio;
using ni.utils.json;
using ni.game.logic;
using Collections;
using ni.game.based.ui;
using ni.ui.dragdrop;
using ni.animation.mesh;
using Tweening;
using CameraEffects;

namespace EditorPanels
{
  public class HueColoringComponent : UIWindowBaseObject
  {
    private readonly static Str strEditorColoringComponent = Str.create("Data/windows/EditorColoringComponent");
    private NISpinControl myFromHueSpinControl;
    private NISpinControl myToHueSpinControl;
    private NISpinControl myRangeSpinControl;
    private NISpinControl myAASpinControl;
    private NISpinControl mySaturationMultiplierSpinControl;
    private NISpinControl myBrightnessMultiplierSpinControl;
    private NISpinControl myAlphaMultiplierSpinControl;
    private NIButton myFromColorPickerButton;
    private NIButton myToColorPickerButton;
    private NIButton myFromPipetteButton;
    private NIButton myToPipetteButton;
    private NIButtonMesh myDeleteButton;
    private NICheckbox myDisableColoringCheck;
    /// <summary>
    /// Position of this entry in the panel. It is passed back on every update and on delete, and
    /// SetIndex lets the owner renumber it.
    /// </summary>
    private int myIndex;
    /// <summary>
    /// Shared by all instances. A ray hitting more than 100 colliders keeps only the first 100
    /// hits.
    /// </summary>
    private readonly static RaycastHit[] raycastHitsBuffer = new RaycastHit[100];
    public HueChange myHueChange;
    public ColoringEditorPanel myColoringPanel;
    /// <summary>
    /// Handle of the repeating pipette job and its click listener. Both are set when a pipette
    /// starts and cleared by StopPipette.
    /// </summary>
    private ScheduledJob myPipetteJob;
    private IListenerHolder myPipetteMouseClickEventListenerHolder;

    [SpecialName]
    public int GetIndex()
    {
      return this.myIndex;
    }

    [SpecialName]
    public void SetIndex(int index)
    {
      this.myIndex = index;
    }

    /// <summary>
    /// Initialize runs after loadFromFile because it writes into child controls that are found by
    /// name.
    /// </summary>
    public static HueColoringComponent Create(HueChange hueChange, int index, ColoringEditorPanel coloringPanel)
    {
      HueColoringComponent s;
      s = GameContext.windowManager.createAsControl<HueColoringComponent>("ColoringComponent");
      s.loadFromFile(HueColoringComponent.strEditorColoringComponent);
      s.Initialize(hueChange, index, coloringPanel);
      return s;
    }

    /// <summary>
    /// Copies each stored value into its control with false as the second argument. The disable
    /// checkbox shows the inverse of myIsActive.
    /// </summary>
    private void Initialize(HueChange hueChange, int index, ColoringEditorPanel coloringPanel)
    {
      this.myHueChange = hueChange;
      this.myIndex = index;
      this.myColoringPanel = coloringPanel;
      this.myFromHueSpinControl.setValue(hueChange.myHueRange.x, false);
      this.myRangeSpinControl.setValue(hueChange.myHueRange.y, false);
      this.myAASpinControl.setValue(hueChange.myHueRange.z, false);
      this.myToHueSpinControl.setValue(hueChange.myHueRangeColors.x, false);
      this.mySaturationMultiplierSpinControl.setValue(hueChange.myHueRangeColors.y, false);
      this.myBrightnessMultiplierSpinControl.setValue(hueChange.myHueRangeColors.z, false);
      this.myAlphaMultiplierSpinControl.setValue(hueChange.myHueRangeColors.w, false);
      this.myDisableColoringCheck.setChecked(!hueChange.myIsActive);
    }

    protected override void onCreated()
    {
      base.onCreated();
      this.myFromHueSpinControl = this.getChildByName<NISpinControl>("FromHueSpinControl");
      this.myToHueSpinControl = this.getChildByName<NISpinControl>("ToHueSpinControl");
      this.myRangeSpinControl = this.getChildByName<NISpinControl>("RangeSpinControl");
      this.myAASpinControl = this.getChildByName<NISpinControl>("AASpinControl");
      this.mySaturationMultiplierSpinControl = this.getChildByName<NISpinControl>("SaturationMultiplierSpinControl");
      this.myBrightnessMultiplierSpinControl = this.getChildByName<NISpinControl>("BrightnessMultiplierSpinControl");
      this.myAlphaMultiplierSpinControl = this.getChildByName<NISpinControl>("AlphaMultiplierSpinControl");
      this.myFromColorPickerButton = this.getChildByName<NIButton>("FromColorPickerButton");
      this.myToColorPickerButton = this.getChildByName<NIButton>("ToColorPickerButton");
      this.myFromPipetteButton = this.getChildByName<NIButton>("FromPipetteButton");
      this.myToPipetteButton = this.getChildByName<NIButton>("ToPipetteButton");
      this.myDeleteButton = this.getChildByName<NIButtonMesh>("DeleteButton");
      this.myDisableColoringCheck = this.getChildByName<NICheckbox>("DisableColoringCheck");
      this.myFromHueSpinControl.setOnValueChangeDelegate(new NISpinControl.OnValueChangeDelegate(this.OnFromHueChanged));
      this.myRangeSpinControl.setOnValueChangeDelegate(new NISpinControl.OnValueChangeDelegate(this.OnRangeChanged));
      this.myAASpinControl.setOnValueChangeDelegate(new NISpinControl.OnValueChangeDelegate(this.OnAAChanged));
      this.myDisableColoringCheck.addListener(new NIButtonBase.onButtonPressed(this.OnDisableColoringToggled));
      this.myToHueSpinControl.setOnValueChangeDelegate(new NISpinControl.OnValueChangeDelegate(this.OnToHueChanged));
      this.mySaturationMultiplierSpinControl.setOnValueChangeDelegate(new NISpinControl.OnValueChangeDelegate(this.OnSaturationChanged));
      this.myBrightnessMultiplierSpinControl.setOnValueChangeDelegate(new NISpinControl.OnValueChangeDelegate(this.OnBrightnessChanged));
      this.myAlphaMultiplierSpinControl.setOnValueChangeDelegate(new NISpinControl.OnValueChangeDelegate(this.OnAlphaChanged));
      this.myFromColorPickerButton.addListener(new NIButtonBase.onButtonPressed(this.OnFromColorPickerPressed));
      this.myToColorPickerButton.addListener(new NIButtonBase.onButtonPressed(this.OnToColorPickerPressed));
      this.myFromPipetteButton.addListener(new NIButtonBase.onButtonPressed(this.OnFromPipettePressed));
      this.myToPipetteButton.addListener(new NIButtonBase.onButtonPressed(this.OnToPipettePressed));
      this.myDeleteButton.addListener(new NIButtonBaseMesh.onButtonPressed(this.OnDeletePressed));
    }

    /// <summary>
    /// Both branches equal (value - 0.5) * 200, mapping 0..1 onto -100..100. For example, 0.75
    /// gives 50 and 0.25 gives -50.
    /// </summary>
    private static float ToMultiplier(float value)
    {
      if ((double)value >= 0.5)
      {
        return (value - 0.5f) * 200f;
      }
      return (0.5f - value) * -200f;
    }

    /// <summary>
    /// The inverse of ToMultiplier. For example, 50 gives 50/200 + 0.5 = 0.75, and -100 gives 0.
    /// </summary>
    private static float FromMultiplier(float value)
    {
      return value / 200f + 0.5f;
    }

    private void OnFromHueChanged(float value)
    {
      this.myHueChange.myHueRange.x = value;
      this.myColoringPanel.updateHueChange(this.myHueChange, this.myIndex);
    }

    private void OnRangeChanged(float value)
    {
      this.myHueChange.myHueRange.y = value;
      this.myColoringPanel.updateHueChange(this.myHueChange, this.myIndex);
    }

    private void OnAAChanged(float value)
    {
      this.myHueChange.myHueRange.z = value;
      this.myColoringPanel.updateHueChange(this.myHueChange, this.myIndex);
    }

    /// <summary>
    /// The checkbox means disabled, so it is negated before being stored as active.
    /// </summary>
    private void OnDisableColoringToggled(NIButtonBase button)
    {
      this.myHueChange.myIsActive = !this.myDisableColoringCheck.isChecked();
      this.myColoringPanel.updateHueChange(this.myHueChange, this.myIndex);
    }

    private void OnToHueChanged(float value)
    {
      this.myHueChange.myHueRangeColors.x = value;
      this.myColoringPanel.updateHueChange(this.myHueChange, this.myIndex);
    }

    private void OnSaturationChanged(float value)
    {
      this.myHueChange.myHueRangeColors.y = value;
      this.myColoringPanel.updateHueChange(this.myHueChange, this.myIndex);
    }

    private void OnBrightnessChanged(float value)
    {
      this.myHueChange.myHueRangeColors.z = value;
      this.myColoringPanel.updateHueChange(this.myHueChange, this.myIndex);
    }

    private void OnAlphaChanged(float value)
    {
      this.myHueChange.myHueRangeColors.w = value;
      this.myColoringPanel.updateHueChange(this.myHueChange, this.myIndex);
    }

    private void OnFromColorPickerPressed(NIButtonBase button)
    {
      // The picker opens on the current from-hue at full saturation and half value. Spin values
      // are in degrees, hence the division by 360.
      ColorPickerWindow.create(ColorUtil.hsv2rgb(this.myFromHueSpinControl.getValue() / 360f, 1f, 0.5f), new ColorHandler(this.OnFromColorPicked));
    }

    private void OnFromColorPicked(Color color)
    {
      // Writes nothing to myHueChange itself and passes true, unlike OnToColorPicked, which sets
      // the model directly and passes false.
      this.myFromHueSpinControl.setValue(ColorUtil.rgb2hsv(color).x * 360f, true);
    }

    private void OnToColorPickerPressed(NIButtonBase button)
    {
      // Turns the stored multipliers back into 0..1 saturation and value. For example, a
      // saturation multiplier of 0 starts the picker at 0.5.
      float hue = this.myToHueSpinControl.getValue() / 360f;
      float single = HueColoringComponent.FromMultiplier(this.mySaturationMultiplierSpinControl.getValue());
      float single1 = HueColoringComponent.FromMultiplier(this.myBrightnessMultiplierSpinControl.getValue());
      ColorPickerWindow.create(ColorUtil.hsv2rgb(hue, single, single1), new ColorHandler(this.OnToColorPicked));
    }

    private void OnToColorPicked(Color color)
    {
      Vector3 vector3 = ColorUtil.rgb2hsv(color);
      this.myHueChange.myHueRangeColors.x = vector3.x * 360f;
      this.myHueChange.myHueRangeColors.y = HueColoringComponent.ToMultiplier(vector3.y);
      this.myHueChange.myHueRangeColors.z = HueColoringComponent.ToMultiplier(vector3.z);
      // Alpha is stored as a percentage. For example, a = 0.4 gives 40.
      this.myHueChange.myHueRangeColors.w = color.a * 100f;
      this.myToHueSpinControl.setValue(this.myHueChange.myHueRangeColors.x, false);
      this.mySaturationMultiplierSpinControl.setValue(this.myHueChange.myHueRangeColors.y, false);
      this.myBrightnessMultiplierSpinControl.setValue(this.myHueChange.myHueRangeColors.z, false);
      this.myAlphaMultiplierSpinControl.setValue(this.myHueChange.myHueRangeColors.w, false);
      // The controls were set with false, so the panel is updated once here after all four fields
      // have changed.
      this.myColoringPanel.updateHueChange(this.myHueChange, this.myIndex);
    }

    /// <summary>
    /// Cancels any running pipette job and drops its click listener. Both are nulled so a second
    /// call does nothing.
    /// </summary>
    private void StopPipette()
    {
      if (this.myPipetteJob != null)
      {
        GameContext.jobProcessor.Cancel(this.myPipetteJob);
        this.myPipetteJob = null;
      }
      if (this.myPipetteMouseClickEventListenerHolder != null)
      {
        this.myPipetteMouseClickEventListenerHolder.unlisten();
        this.myPipetteMouseClickEventListenerHolder = null;
      }
    }

    private void OnFromPipettePressed(NIButtonBase button)
    {
      // Clears an earlier pipette session, for either side, before starting a new one.
      this.StopPipette();
      LayerState.ShowAllEntities();
      DebugTools.GetLevelEditor().SetPipetteMode(true);
      // Repeating job that keeps refreshing the from-hue preview while the cursor moves.
      this.myPipetteJob = GameContext.jobProcessor.Schedule(40, new VoidAction(this.UpdateFromHuePipette), "PipetteJob", true, 0);
      this.myPipetteMouseClickEventListenerHolder = GameContext.eventRouter.registerListener<MouseClickEvent>(new EventCallback<MouseClickEvent>(this.OnFromPipetteClick));
    }

    private void UpdateFromHuePipette()
    {
      // The preview passes false. Only the click handler commits the sampled hue with true.
      this.myFromHueSpinControl.setValue(HueColoringComponent.PickHueUnderCursor(), false);
    }

    private void OnFromPipetteClick(MouseClickEvent clickEvent)
    {
      // Other buttons leave the pipette running.
      if (!clickEvent.isLeftButtonClick)
      {
        return;
      }
      GameContext.jobProcessor.Cancel(this.myPipetteJob);
      this.myFromHueSpinControl.setValue(HueColoringComponent.PickHueUnderCursor(), true);
      // Cancels the preview job, commits the final sample, restores the layer state that was
      // replaced by ShowAllEntities, and stops listening.
      LayerState.LoadLayerState();
      this.myPipetteMouseClickEventListenerHolder.unlisten();
    }

    /// <summary>
    /// Casts a ray from the camera through the mouse point and keeps the hit with the smallest
    /// world z. It reads the hit texture's pixel at the hit UV and returns its hue in degrees.
    /// </summary>
    public static float PickHueUnderCursor()
    {
      int num = Physics.RaycastNonAlloc(GameContext.getCamera().ScreenPointToRay(WindowManager.getMousePoint()), HueColoringComponent.raycastHitsBuffer, float.PositiveInfinity);
      RaycastHit raycastHit = new RaycastHit();
      if (num > 0)
      {
        raycastHit = HueColoringComponent.raycastHitsBuffer[0];
        float single = float.PositiveInfinity;
        for (int i = 0; i < num; i++)
        {
          RaycastHit raycastHit1 = HueColoringComponent.raycastHitsBuffer[i];
          if (single > raycastHit1.point.z)
          {
            raycastHit = raycastHit1;
            single = raycastHit1.point.z;
          }
        }
      }
      // With no hits, the default RaycastHit has no transform, so the result is 0.
      if (raycastHit.transform == null)
      {
        return 0f;
      }
      Renderer component = raycastHit.transform.GetComponent<Renderer>();
      if (component != null)
      {
        Texture2D mainTexture = component.sharedMaterial.mainTexture as Texture2D;
        if (mainTexture != null)
        {
          Vector2 textureCoord = raycastHit.textureCoord;
          // UV is scaled to pixel coordinates. For example, UV (0.5, 0.25) on a 256×128 texture
          // reads pixel (128, 32).
          textureCoord.x = textureCoord.x * (float)mainTexture.width;
          textureCoord.y = textureCoord.y * (float)mainTexture.height;
          try
          {
            Color pixel = mainTexture.GetPixel((int)textureCoord.x, (int)textureCoord.y);
            // Fully transparent pixels give 0 instead of a hue.
            if (pixel.a > 0f)
            {
              return ColorUtil.rgb2hsv(pixel).x * 360f;
            }
          }
          catch (UnityException)
          {
          }
        }
      }
      return 0f;
    }

    /// <summary>
    /// Mirrors OnFromPipettePressed for the to-hue control.
    /// </summary>
    private void OnToPipettePressed(NIButtonBase button)
    {
      this.StopPipette();
      LayerState.ShowAllEntities();
      DebugTools.GetLevelEditor().SetPipetteMode(true);
      this.myPipetteJob = GameContext.jobProcessor.Schedule(40, new VoidAction(this.UpdateToHuePipette), "PipetteJob", true, 0);
      this.myPipetteMouseClickEventListenerHolder = GameContext.eventRouter.registerListener<MouseClickEvent>(new EventCallback<MouseClickEvent>(this.OnToPipetteClick));
    }

    private void UpdateToHuePipette()
    {
      this.myToHueSpinControl.setValue(HueColoringComponent.PickHueUnderCursor(), false);
    }

    /// <summary>
    /// Mirrors OnFromPipetteClick for the to-hue control.
    /// </summary>
    private void OnToPipetteClick(MouseClickEvent clickEvent)
    {
      if (!clickEvent.isLeftButtonClick)
      {
        return;
      }
      GameContext.jobProcessor.Cancel(this.myPipetteJob);
      this.myToHueSpinControl.setValue(HueColoringComponent.PickHueUnderCursor(), true);
      LayerState.LoadLayerState();
      this.myPipetteMouseClickEventListenerHolder.unlisten();
    }

    /// <summary>
    /// Removal is delegated to the panel, which uses this entry's current index.
    /// </summary>
    private void OnDeletePressed(NIButtonBaseMesh button)
    {
      this.myColoringPanel.RemoveHueChange(this.myIndex);
    }
  }
}
