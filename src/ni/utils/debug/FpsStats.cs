/*
 * Draws a minimal overlay: the build version and, in magenta, the current FPS followed by the
 * graphics driver's allocated memory in megabytes. It uses the same static getY row layout as
 * DebugStats, so the FPS label sits at y = 130.
 */
using ni.core;
using Tweening;
using UnityEngine;
using UnityEngine.Profiling;

namespace ni.utils.debug {
    public class FpsStats : MonoBehaviour {
        private static int y = 110;
        
        private static readonly Rect myBuildVersionRect = new Rect(0, 0, 200, 20);
        private static readonly Rect myFPSRect = new Rect(0, getY(), 200, 20);
        
        private Texture2D backTexture;
        private Color myTextColor;
        
        private static int getY() {
            y += 20;
            return y;
        }
        
        /// <summary>
        /// Builds a fresh style on each call so it takes the current myTextColor, over a shared
        /// translucent grey 1x1 background.
        /// </summary>
        private GUIStyle getStyle() {
            if (backTexture == null) {
                backTexture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                backTexture.SetPixel(0, 0, new Color(0.3f, 0.3f, 0.3f, 0.3f));
                backTexture.Apply();
            }
    
            GUIStyle style = new GUIStyle {
                fontSize = 12,
                normal = new GUIStyleState { textColor = myTextColor, background = backTexture }
            };
            return style;
        }

        private void OnGUI() {
            GUI.Label(myBuildVersionRect, "Build: " + GameContext.buildVersion, getStyle());
            myTextColor = Color.magenta;
            // Dividing bytes by 1048576 (1024 × 1024) gives megabytes: 52428800 bytes shows as 50.
            GUI.Label(myFPSRect, "FPS: " + BaseBootManager.Fps.ToString("f2") + " " + (Profiler.GetAllocatedMemoryForGraphicsDriver() / 1048576.0f), getStyle());
        }
    }
}
