/*
 * A foldable editor panel that shows and edits the level editor's selected dot: its data string,
 * its x/y/z position and its angle. onCreated loads the panel layout, finds the named controls and
 * hooks a callback on each. Each callback re-reads the editor's currently selected dot, writes the
 * changed field and rebuilds spots for the single selected entity. OnDotSelected and
 * updateSelectedDotPosition copy dot values back into the controls. They use fields assigned in
 * onCreated, so onCreated must run before either is called.
 */
using App;
using Editor;
using Tweening;
using ni.ui;
using ni.game.based.ui;
using ni.game.spots;
using ni.utils.str;

namespace EditorPanels {
    public class LocalDotsPropertiesWindow : FoldableComponent {
        NIEditBox myDotInputField;
        NIDropDownList myDotsDataList;
        NISpinControl mySpinX;
        NISpinControl mySpinY;
        NISpinControl mySpinZ;
        NISpinControl myAngleSpin;
        /// <summary>
        /// Layout file loaded into myPanel in onCreated.
        /// </summary>
        private readonly static Str strEditorLocalDotsPropertiesPath = Str.create("Data/windows/EditorLocalDotsProperties");
        protected override void onCreated() {
            // The panel is loaded and attached before the getChildByName lookups below, which look
            // up controls defined in this layout.
            myPanel = GameContext.windowManager.createAsControl<UIWindowBaseObject>("EditorLocalDotsProperties");
            myPanel.loadFromFile( strEditorLocalDotsPropertiesPath );
            addChild(myPanel);
            mySpinX = getChildByName<NISpinControl>("PositionXSpin");
            // Each position callback does nothing when no dot is selected. Otherwise it replaces
            // one coordinate and then rebuilds only this dot's spot.
            mySpinX.setOnValueChangeDelegate(delegate (float pPosition) {
                Dot dot = DebugTools.GetLevelEditor().mySelectedDot;
                if (dot != null) {
                    // Only the X component changes: a position of (1,2,3) with the spin at 5
                    // becomes (5,2,3).
                    dot.myPosition = ComponentUtils.WithX(dot.myPosition, pPosition);
                    LevelEditor2 levelEditor = DebugTools.GetLevelEditor();
                    // The dot's old spot is removed before a new one is created for the single
                    // selected entity, so only this dot's spot is rebuilt rather than all spots.
                    levelEditor.RemoveSpotForDot( dot );
                    levelEditor.CreateSpotForDot( SelectionManager.GetSingleSelected(), dot );
                }
            });
            mySpinY = getChildByName<NISpinControl>("PositionYSpin");
            mySpinY.setOnValueChangeDelegate(delegate (float pPosition) {
                Dot dot = DebugTools.GetLevelEditor().mySelectedDot;
                if (dot != null) {
                    dot.myPosition = ComponentUtils.WithY(dot.myPosition, pPosition);
                    LevelEditor2 levelEditor = DebugTools.GetLevelEditor();
                    levelEditor.RemoveSpotForDot( dot );
                    levelEditor.CreateSpotForDot( SelectionManager.GetSingleSelected(), dot );
                }
            });
            mySpinZ = getChildByName<NISpinControl>("PositionZSpin");
            mySpinZ.setOnValueChangeDelegate(delegate (float pPosition) {
                Dot dot = DebugTools.GetLevelEditor().mySelectedDot;
                if (dot != null) {
                    dot.myPosition = ComponentUtils.WithZ(dot.myPosition, pPosition);
                    LevelEditor2 levelEditor = DebugTools.GetLevelEditor();
                    levelEditor.RemoveSpotForDot( dot );
                    levelEditor.CreateSpotForDot( SelectionManager.GetSingleSelected(), dot );
                }
            });
            myAngleSpin = getChildByName<NISpinControl>("AngSpin");
            myAngleSpin.setOnValueChangeDelegate(delegate (float pAngle) {
                Dot dot = DebugTools.GetLevelEditor().mySelectedDot;
                if (dot != null) {
                    // The float spin value is truncated toward zero, so 45.7 is stored as 45.
                    dot.myAngle = (int)pAngle;
                    LevelEditor2 levelEditor = DebugTools.GetLevelEditor();
                    levelEditor.RemoveSpotForDot( dot );
                    levelEditor.CreateSpotForDot( SelectionManager.GetSingleSelected(), dot );
                }
            });
            myDotInputField = getChildByName<NIEditBox>("DotInputField");
            // Typed text becomes the dot's data. Unlike the position callbacks, this rebuilds all
            // spots of the selected entity from its dots and then selects the same dot again.
            myDotInputField.setOnValueChangeDelegate(delegate (string pText) {
                Dot dot = DebugTools.GetLevelEditor().mySelectedDot;
                if (dot != null) {
                    dot.myData = Str.create(pText);
                    SpotEditorUtils.RebuildSpotsFromDots( SelectionManager.GetSingleSelected(), DebugTools.GetLevelEditor() );
                    DebugTools.GetLevelEditor().SelectDot( dot );
                }
            });
            myDotsDataList = getChildByName<NIDropDownList>("DotsDataList");
            myDotsDataList.setOnSelectItemDelegate( delegate {
                // A confirmation is asked for only when the input field holds a non-empty value
                // that is not among the known dot types. An empty field or a known type applies
                // the dropdown choice directly.
                if (!(string.IsNullOrEmpty( myDotInputField.getValue() ) || DotComponent.GetDotTypes().Contains(Str.create(myDotInputField.getValue()))))
                {
                    ConfirmationWindowMesh replaceDotTypeConfirmationWindow;
                    replaceDotTypeConfirmationWindow = GameContext.windowManager.openWindowWithFog<ConfirmationWindowMesh>
                    (
                        GameSettings.ConfirmationWindowPath(),
                        WindowType.System,
                        null
                    );
                    // The texts are keys of the form %...%, not the literal text shown.
                    replaceDotTypeConfirmationWindow.setFirstText("%REPLACE_DOT_TYPE?%");
                    replaceDotTypeConfirmationWindow.setActionButtonText("%YES_BTN%");
                    replaceDotTypeConfirmationWindow.setCancelButtonText("%NO_BTN%");

                    // The selected dot is read again when the action button is pressed, not when
                    // the window opened. The window is destroyed whether or not a dot is selected.
                    replaceDotTypeConfirmationWindow.setActionDelegate(delegate
                    {
                        Dot dot = DebugTools.GetLevelEditor().mySelectedDot;
                        if (dot != null)
                        {
                            dot.myData = myDotsDataList.getSelectedItem();
                            myDotInputField.setValue(myDotsDataList.getSelectedItem().String, true);
                            SpotEditorUtils.RebuildSpotsFromDots(SelectionManager.GetSingleSelected(), DebugTools.GetLevelEditor());
                            DebugTools.GetLevelEditor().SelectDot(dot);
                        }
                        replaceDotTypeConfirmationWindow.destroy();
                    }
                    );
                }
                else
                {
                    // Same update as the confirmed path, applied without prompting.
                    Dot selectedDot = DebugTools.GetLevelEditor().mySelectedDot;
                    if (selectedDot != null)
                    {
                        selectedDot.myData = myDotsDataList.getSelectedItem();
                        myDotInputField.setValue(myDotsDataList.getSelectedItem().String, true);
                        SpotEditorUtils.RebuildSpotsFromDots(SelectionManager.GetSingleSelected(), DebugTools.GetLevelEditor());
                        DebugTools.GetLevelEditor().SelectDot(selectedDot);
                    }
                }
            });
        }
        /// <summary>
        /// pActiveDot is dereferenced without a check, so it must not be null. The dropdown is
        /// refilled with the current dot types before the dot's data is selected in it.
        /// </summary>
        public void OnDotSelected( Dot pActiveDot ) {
            myDotsDataList.initialize(DotComponent.GetDotTypes());
            myDotsDataList.setSelectedItem( pActiveDot.myData );
            myDotInputField.setValue( pActiveDot.myData.String );
            mySpinX.setValue( pActiveDot.myPosition.x );
            mySpinY.setValue( pActiveDot.myPosition.y );
            mySpinZ.setValue( pActiveDot.myPosition.z );
            myAngleSpin.setValue( pActiveDot.myAngle, true );
        }
        /// <summary>
        /// Refreshes only position and angle, leaving the data fields as they are. It does nothing
        /// when no dot is selected.
        /// </summary>
        public void updateSelectedDotPosition() {
            Dot selectedDot = DebugTools.GetLevelEditor().mySelectedDot;
            if ( selectedDot != null ) {
                mySpinX.setValue( selectedDot.myPosition.x );
                mySpinY.setValue( selectedDot.myPosition.y );
                mySpinZ.setValue( selectedDot.myPosition.z );
                myAngleSpin.setValue( selectedDot.myAngle, true );
            }
        }
    }
}
