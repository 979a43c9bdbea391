/*
 * An editor window that lists the rendering-related panels for the single selected entity and
 * remembers its own screen position. onCreated restores the position from config, falling back to
 * a default, and creates a renderer panel and a coloring panel that stay inactive. Reset clears
 * the list and adds back each panel that reports it applies to the selection. onDrag clamps the
 * window to the camera view and saves each new position.
 */
using UnityEngine;
using ni.camera;
using App;
using CameraEffects;
using Editor;
using EditorPanels;
using Tweening;

namespace EditorWindows {
    public class RenderingWindow : PropertyListPanel {
        //   Configuration
        string xPositionConfigKey = "RenderingWindowPositionX";
        string yPositionConfigKey = "RenderingWindowPositionY";
        // Editing panels
        RendererEditorPanel myRendererComponentPanel;
        ColoringEditorPanel myColoringPanel;

        protected override void onCreated() {
            base.onCreated();

            // The default x is the view's left edge plus two window widths, and the default y is
            // half a window height below the top. A left-top of (-10,5) with a window size of
            // (2,4) gives (-6,3). Both values are written back at once.
            float xPosition = LevelEditorConfig.GetFloat( xPositionConfigKey, CameraUtils.getLeftTopPoint().x + getWindowSize().x * 2 );
            float yPosition = LevelEditorConfig.GetFloat( yPositionConfigKey, CameraUtils.getLeftTopPoint().y - getWindowSize().y / 2 );
            transform.position = new Vector3(xPosition, yPosition, transform.position.z);
            LevelEditorConfig.SetFloat( xPositionConfigKey, xPosition, true );
            LevelEditorConfig.SetFloat( yPositionConfigKey, yPosition, true );

            // Both panels are created once here and left inactive. Reset decides which of them to
            // show.
            myRendererComponentPanel = createObject<RendererEditorPanel>();
            addChild( myRendererComponentPanel );
            myRendererComponentPanel.setActive( false );
            myColoringPanel = createObject<ColoringEditorPanel>();
            addChild( myColoringPanel );
            myColoringPanel.setActive( false );
        }
        public override void ClearProperties() {
            base.ClearProperties();
            // Each listed panel is deactivated before the list is emptied, so panels for a
            // previous selection do not stay visible.
            foreach ( FoldableComponent panel in myPropertyList ) {
                panel.setActive( false );
            }
            myPropertyList.Clear();
        }
        public override void Reset() {
            ClearProperties();
            // The layout cursor is reset before panels are added again.
            myCurrentComponentY = 5.15f;
            Entity component = SelectionManager.GetSingleSelected();
            // With no single selected entity, the list stays empty.
            if ( component != null ) {
                // Each panel is added only when it returns true for this entity.
                if ( myRendererComponentPanel.PopulateFromEntity( component ) ) {
                    AddProperty( myRendererComponentPanel );
                }
                if ( myColoringPanel.ApplyFromEntity( component ) ) {
                    AddProperty( myColoringPanel );
                }
            }
        }
        protected override void onDrag(Vector3 diffrencePosition, Vector3 newPosition) {
            // Only the new screen position is used and is converted to world space. x is clamped
            // between the view's left and right edges: with a right edge of 10, an x of 12 becomes
            // 10.
            float xPos = GameContext.getCamera().ScreenToWorldPoint(newPosition).x;
            if ( xPos > CameraUtils.getRightTopPoint().x ) {
                xPos = CameraUtils.getRightTopPoint().x;
            } else if ( xPos < CameraUtils.getLeftTopPoint().x ) {
                xPos = CameraUtils.getLeftTopPoint().x;
            }
            float yPos = GameContext.getCamera().ScreenToWorldPoint(newPosition).y;
            // y is clamped between the view's bottom and top edges.
            if ( yPos > CameraUtils.getRightTopPoint().y ) {
                yPos = CameraUtils.getRightTopPoint().y;
            } else if ( yPos < CameraUtils.getLeftBottomPoint().y ) {
                yPos = CameraUtils.getLeftBottomPoint().y;
            }
            transform.position = new Vector3( xPos, yPos, transform.position.z );
            // The position is saved on each drag event.
            LevelEditorConfig.SetFloat( xPositionConfigKey, xPos, true );
            LevelEditorConfig.SetFloat( yPositionConfigKey, yPos, true );
        }
        /// <summary>
        /// Uses the same defaults as onCreated but ignores the saved values and overwrites them.
        /// </summary>
        public void ResetPosition() {
            float xPosition = CameraUtils.getLeftTopPoint().x + getWindowSize().x * 2;
            float yPosition = CameraUtils.getLeftTopPoint().y - getWindowSize().y / 2;
            transform.position = new Vector3(xPosition, yPosition, transform.position.z);
            LevelEditorConfig.SetFloat( xPositionConfigKey, xPosition, true );
            LevelEditorConfig.SetFloat( yPositionConfigKey, yPosition, true );
        }
    }
}
