using EditorEvents2;
using ni.camera;
using UnityEngine;

namespace Tweening
{
    /// <summary>
    ///     Manages transitions between different screen resolutions.
    /// </summary>
    public class DisplayManager
    {
        /// <summary>
        /// Windowed size is the display size divided by 1.1. Example: 1920x1080 gives 1745x981.
        /// </summary>
        private const float SCREEN_SIZE_SCALE = 1.1f;

        /// <summary>
        /// Number of reschedules before SetResolution is applied.
        /// </summary>
        private const int SCREEN_SIZE_WAIT_TICKS = 5;

        /// <summary>
        /// Replaced by the selected monitor in ApplyScreenMode.
        /// </summary>
        private static Display myCurrentDisplay = Display.main;

        /// <summary>
        /// Starts at 0, so the first CheckDisplayChanges always fires GameEventTwo.
        /// </summary>
        private int myDisplaySystemWidth;

        private int myDisplaySystemHeight;

        /// <summary>
        /// Starts false, so the first check fires GameEventThree when the game starts fullscreen.
        /// </summary>
        private bool myFullscreen;

        /// <summary>
        ///     Constructor of DisplayManager.
        /// </summary>
        public DisplayManager()
        {
            GameContext.eventRouter.registerListener<GameEventOne>(getAfterScreenResSwitchEvent);
            GameContext.eventRouter.registerListener<GameEventTwo>(getBeforeScreenResChangedListener);
            GameContext.eventRouter.registerListener<GameEventThree>(getBeforeFullscreenSetListener);
        }

        /// <summary>
        ///     Sets screen resolution once the given number of frames has passed
        /// </summary>
        /// <param name="waitTicks"> number of frames until we try again </param>
        /// <param name="isFullScreen"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        private void setScreenSizeIfActiveWindow(int waitTicks, bool isFullScreen, int width, int height)
        {
            // Counts down by rescheduling itself. GameEventOne fires right after the resolution is
            // requested.
            if (waitTicks == 0)
            {
                Screen.SetResolution(width, height, isFullScreen);
                GameContext.eventRouter.fireEvent(new GameEventOne());
            }
            else
            {
                GameContext.jobProcessor.Schedule(0, delegate { this.setScreenSizeIfActiveWindow(waitTicks - 1, isFullScreen, width, height); }, "_setScreenSize", false, 0);
            }
        }

        /// <summary>
        ///     Frame system, it checks screen resolution and FullScreenMode each frame
        ///     When screen resolution change, corresponding event is fired
        /// </summary>
        public void CheckDisplayChanges()
        {
            int currentWidth = myCurrentDisplay.systemWidth;
            int currentHeight = myCurrentDisplay.systemHeight;
            if (currentWidth != myDisplaySystemWidth || currentHeight != myDisplaySystemHeight)
            {
                GameContext.eventRouter.fireEvent(new GameEventTwo());
                myDisplaySystemWidth = currentWidth;
                myDisplaySystemHeight = currentHeight;
            }

            bool currentFullscreen = Screen.fullScreen;
            if (currentFullscreen != myFullscreen)
            {
                GameContext.eventRouter.fireEvent(new GameEventThree());
                myFullscreen = currentFullscreen;
            }
        }

        /// <summary>
        ///     Gets a reference to Display object,
        ///     this display is the display that the game is currently displayed on
        /// </summary>
        public static Display CurrentDisplay()
        {
            return myCurrentDisplay;
        }

        /// <summary>
        ///     Sets the screen resolutions.
        /// </summary>
        /// <param name="fullscreen"> Determine whether the screen must be set to full screen (at the display's full resolution) or not </param>
        /// <param name="notifyIfUnchanged"> Fires the resolution switch event when the resolution is already set.</param>
        public void ApplyScreenMode(bool fullscreen, bool notifyIfUnchanged = false)
        {
            // A missing preference reads as 0. A stale index, such as a disconnected monitor, also
            // falls back to 0.
            int monitorIndex = PlayerPrefs.GetInt("UnitySelectMonitor");
            if (monitorIndex < 0 || monitorIndex >= Display.displays.Length)
            {
                monitorIndex = 0;
            }

            myCurrentDisplay = Display.displays[monitorIndex];

            int width = myCurrentDisplay.systemWidth;
            int height = myCurrentDisplay.systemHeight;

            int mWidth;
            int mHeight;

            if (fullscreen)
            {
                mWidth = width;
                mHeight = height;
            }
            else if (width * 4 == height * 5)
            {
                mWidth = (int) (width / SCREEN_SIZE_SCALE);
                mHeight = mWidth / 4 * 3;
            }
            else
            {
                mWidth = (int) (width / SCREEN_SIZE_SCALE);
                mHeight = (int) (height / SCREEN_SIZE_SCALE);
            }

            // Resolution is requested only when something differs. Otherwise only the camera is
            // adjusted.
            if (Screen.height != mHeight || Screen.width != mWidth || Screen.fullScreen != fullscreen)
            {
                // With no app nothing is applied and no event fires.
                if (GameContext.getApp() != null)
                {
                    setScreenSizeIfActiveWindow(SCREEN_SIZE_WAIT_TICKS, fullscreen, mWidth, mHeight);
                }
            }
            else
            {
                AdjustAspectRatio();

                if (notifyIfUnchanged)
                {
                    GameContext.eventRouter.fireEvent(new GameEventOne());
                }
            }
        }

        /// <summary>
        ///     Adjusts the camera view depending on screen resolution and aspect ratio
        /// </summary>
        public void AdjustAspectRatio()
        {
            if (GameSettings.AdjustCamera && !GameContext.isEditorMode())
            {
                CameraUtils.adjustBetween_21x9_And_4x3(GameContext.getCamera(), 5.4f);
            }
        }

        /// <summary>
        ///     Adjusts the camera once the screen resolution has been switched
        /// </summary>
        /// <param name="ev"> resolution switch event </param>
        private void getAfterScreenResSwitchEvent(GameEventOne ev)
        {
            AdjustAspectRatio();
        }

        /// <summary>
        ///     Re-applies the screen resolution when the display size changes.
        /// </summary>
        /// <param name="ev"> display size change event </param>
        private void getBeforeScreenResChangedListener(GameEventTwo ev)
        {
            // Keeps the current fullscreen state and recomputes the size for the new display size.
            ApplyScreenMode(Screen.fullScreen);
        }

        /// <summary>
        ///     Re-applies the screen resolution when the fullscreen mode changes.
        /// </summary>
        /// <param name="ev"> fullscreen change event </param>
        private void getBeforeFullscreenSetListener(GameEventThree ev)
        {
            // Recomputes the size for the newly reported fullscreen state.
            ApplyScreenMode(Screen.fullScreen);
        }
    }
}
