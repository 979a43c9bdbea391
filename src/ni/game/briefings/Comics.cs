using Audio;
using ni.serialization;
using ni.ui;
using ni.utils.str;
using Tweening;

namespace ni.game.briefings
{
    /// <summary>
    ///     A comics told before or after a level or window: pictures with a text, paged in the comics window
    ///     (back, next, skip) or by the frame's time. Read from Data/Comics/&lt;name&gt;, a file with the
    ///     "foreword" and "afterword" comics, each an array of frames (background, text, time in milliseconds).
    /// </summary>
    public class Comics
    {
        private const string COMICS_FOLDER = "Data/Comics/";
        private static readonly Str str_DataWindows_Comics = Str.create("Data/Windows/Comics");

        /// <summary>Whether a comics is being read now.</summary>
        public static bool isActive;

        private readonly JsonSerializer.Array myFrames;
        private VoidAction myCompleteDelegate;
        private ComicsWindow myWindow;
        private ScheduledJob myTimer;
        private int myCurrentFrame;

        private Comics(JsonSerializer.Array frames)
        {
            myFrames = frames;
        }

        private static Comics getComics(Str name, string part)
        {
            JsonSerializer comics = JsonSerializer.createFromTextFile(Str.create(COMICS_FOLDER + name), false);
            JsonSerializer.Array frames = comics != null ? comics.getArray(part) : null;
            return frames != null && frames.size() > 0 ? new Comics(frames) : null;
        }

        public static Comics getForewordComics(Str name)
        {
            return getComics(name, "foreword");
        }

        public static Comics getAfterwordComics(Str name)
        {
            return getComics(name, "afterword");
        }

        public void onComplete(VoidAction completeDelegate)
        {
            myCompleteDelegate = completeDelegate;
        }

        /// <summary>Opens the comics window on the first frame.</summary>
        public void start()
        {
            isActive = true;
            myCurrentFrame = 0;
            myWindow = GameContext.windowManager.openWindow<ComicsWindow>(str_DataWindows_Comics, WindowType.Popup);
            myWindow.currentComics = this;
            myWindow.addDestroyHandler(stopTimer);
            showFrame();
        }

        public int getFramesCount()
        {
            return myFrames.size();
        }

        public int getCurrentFrameIndex()
        {
            return myCurrentFrame;
        }

        public Str getCurrentFrameBackgroundRes()
        {
            return myFrames.getItem(myCurrentFrame).getStr("background", Str.Empty);
        }

        public string getCurrentFrameText()
        {
            return myFrames.getItem(myCurrentFrame).getString("text");
        }

        public void startNextFrame()
        {
            myCurrentFrame++;
            showFrame();
        }

        public void startPreviousFrame()
        {
            myCurrentFrame--;
            showFrame();
        }

        private void showFrame()
        {
            stopTimer();
            myWindow.initialize();
            int time = myFrames.getItem(myCurrentFrame).getInt("time");
            if (time > 0)
            {
                myTimer = GameContext.jobProcessor.Schedule(time, () => {
                    if (myCurrentFrame >= getFramesCount() - 1) {
                        complete();
                    } else {
                        startNextFrame();
                    }
                }, "comics frame");
            }
        }

        private void stopTimer()
        {
            if (myTimer != null)
            {
                GameContext.jobProcessor.Cancel(myTimer);
                myTimer = null;
            }
        }

        /// <summary>Holds the frame's timer (while a confirmation is asked), or lets it run on.</summary>
        public void setTimerPause(bool pause)
        {
            if (myTimer == null)
            {
                return;
            }
            if (pause)
            {
                GameContext.jobProcessor.Cancel(myTimer);
            }
            else
            {
                GameContext.jobProcessor.Resume(myTimer);
            }
        }

        /// <summary>The comics is read: its complete delegate runs; the window stays until destroyFramePopup.</summary>
        public void complete()
        {
            stopTimer();
            isActive = false;
            if (myCompleteDelegate != null)
            {
                VoidAction completeDelegate = myCompleteDelegate;
                myCompleteDelegate = null;
                completeDelegate();
            }
        }

        public void destroyFramePopup()
        {
            if (myWindow != null)
            {
                myWindow.destroy();
                myWindow = null;
            }
        }
    }
}
