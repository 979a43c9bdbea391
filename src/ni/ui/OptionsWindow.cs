/*
 * Sets up the options window when it is created. It finds the four named controls, shows the
 * stored or current values in them, and gives each one a listener that applies the change, writes
 * it to the user profile under its key and saves the profile. The volume is applied only when a
 * scroll change completes, not on every move. The cursor choice also switches the pointer at once
 * through the cursor manager.
 */
using ni.game.based.ui;
using Tweening;
using UnityEngine;

namespace ni.ui
{
    /// <summary>
    ///     The options, kept in the player's profile: the sound volume (VolumeScroll), full screen
    ///     (FullscreenCheckbox), the tutorial hints (HintsCheckbox) and the system cursor instead of the
    ///     game's own (CursorCheckbox).
    /// </summary>
    public class OptionsWindow : UIWindowBase
    {
        public const string KEY_VOLUME = "VOLUME";
        public const string KEY_FULLSCREEN = "FULLSCREEN";
        private const string KEY_HINTS = "CURRENT_HINT_CHECKBOX_STATE";
        /// <summary>
        /// This key must match the one CursorManager reads, or the window and the cursor manager
        /// disagree about which cursor to show.
        /// </summary>
        private const string KEY_SYSTEM_CURSOR = "SYSTEM_CURSOR";

        /// <summary>Whether the tutorial scripts ran when the pause menu stopped them; they run again when it closes.</summary>
        public static bool lastTutorialScriptsState;

        protected NIScrollMesh myVolumeScroll;
        protected NICheckboxMesh myFullscreenCheckbox;
        protected NICheckboxMesh myHintsCheckbox;
        protected NICheckboxMesh myCursorCheckbox;

        protected override void onCreated()
        {
            base.onCreated();
            myVolumeScroll = getChildByName<NIScrollMesh>("VolumeScroll");
            // A profile without a stored volume falls back on the listener's current volume, so
            // the scroll shows what plays now.
            myVolumeScroll.setPercentage(GameContext.userProfile.getFloat(KEY_VOLUME, AudioListener.volume));
            myVolumeScroll.setChangeCompletedScrollDelegate(delegate {
                AudioListener.volume = myVolumeScroll.getPercentage();
                GameContext.userProfile.setFloat(KEY_VOLUME, AudioListener.volume);
                GameContext.userProfile.save(false);
            });

            myFullscreenCheckbox = getChildByName<NICheckboxMesh>("FullscreenCheckbox");
            // The box shows the screen's actual state, not the stored flag; the flag is written
            // only when the box is toggled.
            myFullscreenCheckbox.setChecked(Screen.fullScreen);
            myFullscreenCheckbox.addListener(delegate {
                Screen.fullScreen = myFullscreenCheckbox.isChecked();
                GameContext.userProfile.putBoolValue(KEY_FULLSCREEN, Screen.fullScreen);
                GameContext.userProfile.save(false);
            });

            myHintsCheckbox = getChildByName<NICheckboxMesh>("HintsCheckbox");
            // Without a stored choice, the hints box takes GameSettings.ShowHints as its default.
            myHintsCheckbox.setChecked(GameContext.userProfile.hasFlagValue(KEY_HINTS, GameSettings.ShowHints));
            myHintsCheckbox.addListener(delegate {
                GameContext.userProfile.putBoolValue(KEY_HINTS, myHintsCheckbox.isChecked());
                GameContext.userProfile.save(false);
            });

            myCursorCheckbox = getChildByName<NICheckboxMesh>("CursorCheckbox");
            myCursorCheckbox.setChecked(GameContext.userProfile.hasFlagValue(KEY_SYSTEM_CURSOR));
            myCursorCheckbox.addListener(delegate {
                // The flag is saved before the cursor changes because refresh reads it back from
                // the profile to choose a cursor; when unchecked, refresh finds the flag off and
                // sets the game's own texture.
                GameContext.userProfile.putBoolValue(KEY_SYSTEM_CURSOR, myCursorCheckbox.isChecked());
                GameContext.userProfile.save(false);
                if (myCursorCheckbox.isChecked()) {
                    GameContext.cursorManager.setSystemCursor();
                } else {
                    GameContext.cursorManager.refresh();
                }
            });
        }
    }
}
