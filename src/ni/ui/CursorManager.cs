using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.ui
{
    /// <summary>The mouse pointer: the game's own cursor picture, or the system's when the player chose it in the options.</summary>
    public class CursorManager
    {
        private const string KEY_SYSTEM_CURSOR = "SYSTEM_CURSOR";
        private static readonly Str str_cursorTexture = Str.create("Textures/cursor");

        private Texture2D myCursorTexture;

        /// <summary>Reads the cursor picture from the common resources, or from the locale's (falling back on the common ones).</summary>
        public void readCursorTextures(bool useCommonResources)
        {
            myCursorTexture = useCommonResources
                ? GameContext.resourceManager.GetCommonResource<Texture2D>(str_cursorTexture).GetObject()
                : GameContext.resourceManager.GetResource<Texture2D>(str_cursorTexture)?.GetObject();
            refresh();
        }

        public void setSystemCursor()
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }

        /// <summary>Shows the cursor the player chose: the system's or the game's.</summary>
        public void refresh()
        {
            if (GameContext.userProfile.hasFlagValue(KEY_SYSTEM_CURSOR))
            {
                setSystemCursor();
            }
            else
            {
                Cursor.SetCursor(myCursorTexture, Vector2.zero, CursorMode.Auto);
            }
        }
    }
}
