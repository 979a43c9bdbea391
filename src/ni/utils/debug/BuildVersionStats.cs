using Tweening;
using UnityEngine;

namespace ni.utils.debug {
    /// <summary>Shows the build's version in the top left corner of the screen, over the game.</summary>
    public class BuildVersionStats : MonoBehaviour {
        private static readonly Rect myBuildVersionRect = new Rect(0, 0, 200, 20);

        private void OnGUI() {
            GUI.Label(myBuildVersionRect, "Build: " + GameContext.buildVersion);
        }
    }
}
