using System.Collections.Generic;
using Audio;
using ni.serialization;
using ni.ui;
using ni.utils.str;
using Tweening;

namespace ni.game.briefings
{
    /// <summary>
    ///     A dialog of a level or window: frames of characters talking, shown one after another in the dialog
    ///     window (a click, or the frame's time, brings the next), read from Data/Dialogs/&lt;window name&gt;,
    ///     a file that holds the window's dialogs by name, each an array of frames.
    /// </summary>
    public class Dialog
    {
        private const string DIALOGS_FOLDER = "Data/Dialogs/";

        /// <summary>Whether a dialog shows now.</summary>
        public static bool isActive;

        public bool myIsFinished;

        private readonly List<DialogFrame> myFrames = new List<DialogFrame>();
        private VoidAction myFinishDelegates;
        private BaseDialogWindow myWindow;
        private ScheduledJob myJob;
        private int myCurrentFrame;

        private Dialog(JsonSerializer.Array frames)
        {
            for (int i = 0; i < frames.size(); i++)
            {
                myFrames.Add(new DialogFrame(frames.getItem(i)));
            }
        }

        /// <summary>The dialog of the window named so, or null when it has none.</summary>
        public static Dialog getDialog(Str windowName, Str dialogName)
        {
            JsonSerializer dialogs = JsonSerializer.createFromTextFile(Str.create(DIALOGS_FOLDER + windowName), false);
            JsonSerializer.Array frames = dialogs != null ? dialogs.getArray(dialogName.String) : null;
            return frames != null && frames.size() > 0 ? new Dialog(frames) : null;
        }

        public static Dialog getForewordDialog(Str levelName)
        {
            return getDialog(levelName, Str.create("foreword"));
        }

        public static Dialog getAfterwordDialog(Str levelName)
        {
            return getDialog(levelName, Str.create("afterword"));
        }

        public void addFinishDelegate(VoidAction finishDelegate)
        {
            myFinishDelegates += finishDelegate;
        }

        /// <summary>Opens the dialog window on the current frame.</summary>
        public void start()
        {
            isActive = true;
            myIsFinished = false;
            myWindow = GameContext.getApp().createDialogWindow();
            myWindow.showNow();
            myWindow.setCurrentDialog(this);
            showFrame();
        }

        public int getCurrentFrame()
        {
            return myCurrentFrame;
        }

        public void resetCurrentFrame()
        {
            myCurrentFrame = 0;
        }

        /// <summary>Whether the window has done showing the frame (its tweens have ended).</summary>
        public bool canStartNextFrame()
        {
            return !myIsFinished && !myWindow.isAnyTweenWorking();
        }

        /// <summary>Shows the next frame, or finishes the dialog after the last.</summary>
        public void startNextFrame()
        {
            myCurrentFrame++;
            if (myCurrentFrame >= myFrames.Count)
            {
                finish();
            }
            else
            {
                showFrame();
            }
        }

        private void showFrame()
        {
            DialogFrame frame = myFrames[myCurrentFrame];
            myWindow.initialize(frame);
            if (frame.myTime > 0)
            {
                myJob = GameContext.jobProcessor.Schedule(frame.myTime, startNextFrame, "dialog frame");
            }
        }

        /// <summary>Stops the frame's timer, so that the next frame comes only when asked.</summary>
        public void cancelJob()
        {
            if (myJob != null)
            {
                GameContext.jobProcessor.Cancel(myJob);
                myJob = null;
            }
        }

        /// <summary>Ends the dialog: the window closes and the finish delegates run.</summary>
        public void finish()
        {
            if (myIsFinished)
            {
                return;
            }
            myIsFinished = true;
            isActive = false;
            cancelJob();
            if (myWindow != null)
            {
                myWindow.destroy();
                myWindow = null;
            }
            if (myFinishDelegates != null)
            {
                myFinishDelegates();
            }
        }
    }
}
