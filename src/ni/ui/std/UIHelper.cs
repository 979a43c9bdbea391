using Tweening;
using UnityEngine;

namespace ni.ui.std
{
    /// <summary>Makes the elements of panels built in code and the canvas they stand on; closes windows behind the shade.</summary>
    public static class UIHelper
    {
        private static GameObject myCanvas;

        public static ButtonStd createSimpleButton(string name, Color color)
        {
            return new ButtonStd(name, color);
        }

        public static TextStd createText(string name)
        {
            return new TextStd(name);
        }

        public static ImageStd createImage(string name)
        {
            return new ImageStd(name);
        }

        public static ScrollViewStd createScrollView(string name)
        {
            return new ScrollViewStd(name);
        }

        /// <summary>The canvas over the screen (its rectangle in screen points), made on first use and kept over scene loads.</summary>
        public static GameObject getOrCreateCanvas()
        {
            if (myCanvas == null)
            {
                myCanvas = new GameObject("Canvas");
                myCanvas.AddComponent<Canvas>();
                GameObject.DontDestroyOnLoad(myCanvas);
            }
            RectTransform rect = myCanvas.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(Screen.width, Screen.height);
            rect.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            return myCanvas;
        }

        /// <summary>The screen is shaded, then the window destroyed and the screen unshaded.</summary>
        public static void destroyWindowWithShadingTween(UIWindowBaseObject window)
        {
            GameContext.levelManager.createShadingTween(() =>
            {
                window.destroy();
                GameContext.levelManager.createUnshadingTween(0.5f);
            });
        }
    }
}
