/*
 * Places a face icon near a tutorial target, with an optional tilted text popup above it. setup
 * adds the icon and opens the popup only when myText is set. It then positions the box by moving
 * from the target toward the screen corner farthest from it, and clamps the box inside the camera
 * bounds.
 */
using ni.game.based;
using ni.game.tutorial;
using ni.utils.str;
using UnityEngine;
using Tweening;

namespace rescueteam.ui
{
    public class FaceTutorialBox : BaseTutorialWindow
    {
        protected override BaseObject getContent()
        {
            // An icon named "TooltipMainWindow" with a fixed mesh; setup uses it as the parent for
            // the popup.
            var icon = createObject<MeshAnimatorObject>();
            
            icon.setMesh(Str.create("gamemapava0"));        
            icon.name = "TooltipMainWindow";
            return icon;
        }
        
        public override void setup(BaseObject tooltipOwner)
        {
            var contentContainer = getContent();
            
            addChild(contentContainer);

            if(!string.IsNullOrEmpty(myText))
            {
                // The popup is opened as a Tooltip window, tilted 10 degrees on z, and attached to
                // the icon.
                var tooltipPopup = GameContext.windowManager.openWindow<FaceTutorialPopup>(str_DataWindows_FaceTutorialPopup, ni.ui.WindowType.Tooltip);
                
                tooltipPopup.transform.localRotation = Quaternion.Euler(0, 0, 10);
                tooltipPopup.TransformDataComponent.AutoUpdate = true;
                tooltipPopup.TransformDataComponent.SetXYAngle(10);

                tooltipPopup.setText(myText);
                
                // The y offset is 0.7 plus the popup's own height, so taller popups sit higher.
                contentContainer.addChild(tooltipPopup, new Vector3(
                    0,  
                    0.7f + tooltipPopup.getSize().y, // for adaptive height value
                    -0.1f));
                
                var tween = TweenFactory.BuildRaiseAndFadeSequence(tooltipPopup, false, 0.5f);
                
                TweenManager.addTween(tween);
                
                // The tween is destroyed together with the popup, not with this box.
                tooltipPopup.addDestroyHandler(delegate ()
                {
                    tween.destroy();
                });
            }
            
            setFacePosition();
        }

        public override Vector2 getOutermostPoint(Vector2 target)
        {
            Vector2[] points = 
            {
                new Vector2(ni.camera.CameraUtils.getMinX(), ni.camera.CameraUtils.getMinY()),
                new Vector2(ni.camera.CameraUtils.getMinX(), ni.camera.CameraUtils.getMaxY()),
                new Vector2(ni.camera.CameraUtils.getMaxX(), ni.camera.CameraUtils.getMinY()),
                new Vector2(ni.camera.CameraUtils.getMaxX(), ni.camera.CameraUtils.getMaxY())                
            };
            
            // The strict > keeps the earlier corner on ties. For example, a target at the
            // bottom-left corner picks the top-right one.
            var result = points[0];
            var biggestLength = 0.0f;
            
            for(var i = 0; i < points.Length; i++)
            {
                var point = points[i];
                var distance = (target - point).sqrMagnitude;
                
                if(distance > biggestLength)
                {
                    biggestLength = distance;
                    result = point;
                }
            }
            
            return result;
        }
        
        private void setFacePosition()
        {
            var outermostPoint = getOutermostPoint(myTargetPosition);
            // For example, with target (0,0), corner (4,3) and distance 2, the direction is
            // (0.8,0.6), which gives a box at (1.6,1.2).
            var boxPosition = myTargetPosition + (outermostPoint - myTargetPosition).normalized * myTargetToBoxDistance;
            
            setBoxPosition(boxPosition.x, boxPosition.y);
        }
        
        public override void setBoxPosition(float x, float y)
        {
            // Clamps the centre so the whole window stays inside the camera bounds.
            x = Mathf.Clamp(x, ni.camera.CameraUtils.getMinX() + getWindowWidth()/2, ni.camera.CameraUtils.getMaxX() - getWindowWidth()/2);
            y = Mathf.Clamp(y, ni.camera.CameraUtils.getMinY() + getWindowHeight()/2, ni.camera.CameraUtils.getMaxY() - getWindowHeight()/2);
            
            var pos = transform.position;
            // The transform is set half a width left and half a height up from the clamped centre,
            // with both values passed through roundXdigits with 2.
            transform.position = new Vector3(ni.utils.math.NIMathUtils.roundXdigits(x - getWindowWidth()/2, 2), ni.utils.math.NIMathUtils.roundXdigits(y + getWindowHeight()/2, 2), pos.z);
        }
        
        private static readonly Str str_DataWindows_FaceTutorialPopup = Str.create("Data/Windows/FaceTutorialPopup"); 
    }
}
