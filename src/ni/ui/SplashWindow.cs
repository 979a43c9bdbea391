using Tweening;
using ni.camera;
using UnityEngine;

namespace ni.ui
{
    /// <summary>A splash screen: a picture of Assets/Resources/Common over the whole screen.</summary>
    public class SplashWindow : UIWindowBaseObject
    {
        /// <summary>Shows the picture Common/name (splash1.png, splash2.jpg...), scaled to cover the screen.</summary>
        public void showSplash(string name)
        {
            Sprite sprite = Resources.Load<Sprite>("Common/" + name);
            ComponentUtils.getOrCreateComponent<SpriteRenderer>(gameObject).sprite = sprite;
            float width = sprite.rect.width / sprite.pixelsPerUnit;
            float height = sprite.rect.height / sprite.pixelsPerUnit;
            float scale = Mathf.Max((CameraUtils.getMaxX() - CameraUtils.getMinX()) / width, (CameraUtils.getMaxY() - CameraUtils.getMinY()) / height);
            transform.localScale = new Vector3(scale, scale, 1f);
        }
    }
}
