/*
 * Editor panel that puts a TimelineGrid in a scroll view and adds Add Key, Remove Key and Set
 * Length buttons, which act on the grid's current frame, plus Play and Pause buttons. Play and
 * Pause only forward to delegates supplied through setDelegates. Callers reach the grid's own
 * delegates through getTimelineGrid.
 */
using Audio;
using EditorEvents;
using ni.utils.str;
using UnityEngine;

namespace ni.ui.std.timeline
{
    public class TimelinePanel : PanelStd
    {
        ButtonStd myAddKeyFrame;
        ButtonStd myRemoveKeyFrame;
        ButtonStd mySetLength;
        ButtonStd myPlay;
        ButtonStd myPause;

        TimelineGrid myTimelineGrid;

        ActionCallback myPlayDelegate;
        ActionCallback myPauseDelegate;

        public void setDelegates(ActionCallback onPlay, ActionCallback onPause) {
            myPlayDelegate = onPlay;
            myPauseDelegate = onPause;
        }


        const int BUTTON_WIDTH = 60;
        const int BUTTON_HEIGHT = 20;
        public static TimelinePanel create()
        {
            TimelinePanel panel = new TimelinePanel();
            panel._init(
                "TimelinePanel", 
                new Color(0.2f,0.2f,0.2f,1));
            
            panel.setAlignment(AlignmentStd.TopLeft);
            panel.setRectTransform(new Vector2(200, -450), new Vector2(600, 100));

            ScrollViewStd scrollView = UIHelper.createScrollView("scrollview");
            scrollView.setAlignment(AlignmentStd.TopLeft);
            // The visible area is 600×60; the rest of the panel's 100 px height holds the button
            // row below it.
            scrollView.setRectTransform(new Vector2(0, 0), new Vector2(600, 60));
            panel.addChild(scrollView);

            panel.myTimelineGrid = TimelineGrid.create();
            panel.myTimelineGrid.setAlignment(AlignmentStd.TopLeft);
            // The width of 10000 equals 1000 frames times the grid's 10 px frame width, so
            // scrolling reaches every frame button.
            panel.myTimelineGrid.setRectTransform(new Vector2(0,0), new Vector2(10000,40));
            scrollView.addContent( panel.myTimelineGrid );

            // All buttons sit at y -65, below the 60 px scroll view with a 5 px gap. The editing
            // buttons start at x 5, 70 and 135, a button width plus 5 px apart.
            panel.myAddKeyFrame = createButton("Add Key", Color.blue, 5, -60-5);
            panel.addChild(panel.myAddKeyFrame);
            panel.myAddKeyFrame.onClick.AddListener(() =>
            {
                int frame = panel.myTimelineGrid.getCurrentFrame();

                // If this frame is past the current length, the grid also extends the length and
                // notifies the owner.
                panel.myTimelineGrid.setKeyFrame(frame, true);
            });

            panel.myRemoveKeyFrame = createButton("Remove Key", Color.red, BUTTON_WIDTH+10, -60-5);
            panel.addChild(panel.myRemoveKeyFrame);
            panel.myRemoveKeyFrame.onClick.AddListener(() =>
            {
                int frame = panel.myTimelineGrid.getCurrentFrame();

                // This does nothing when the current frame is not a key frame.
                panel.myTimelineGrid.setKeyFrame(frame, false);
            });

            panel.mySetLength = createButton("Set Length", Color.gray, BUTTON_WIDTH*2+15, -60-5);
            panel.addChild(panel.mySetLength);
            panel.mySetLength.onClick.AddListener(() =>
            {
                int frame = panel.myTimelineGrid.getCurrentFrame();

                // The grid ignores this when a key frame lies beyond the current frame.
                panel.myTimelineGrid.setLastFrame(frame);
            });

            panel.myPlay = createButton("Play", Color.gray, 400, -60-5);
            panel.addChild(panel.myPlay);
            panel.myPlay.onClick.AddListener(() =>
            {
                // The null check keeps Play harmless when no delegates were set.
                if( panel.myPlayDelegate != null ) panel.myPlayDelegate();
            });

            panel.myPause = createButton("Pause", Color.gray, 400+70, -60-5);
            panel.addChild(panel.myPause);
            panel.myPause.onClick.AddListener(() =>
            {
                if( panel.myPauseDelegate != null ) panel.myPauseDelegate();
            });

            return panel;
        }

        public TimelineGrid getTimelineGrid() {
            return myTimelineGrid;
        }

        public void reset() {
            // The grid clears itself without calling any of its delegates.
            myTimelineGrid.reset();
        }

        static ButtonStd createButton(string buttonText, Color buttonColor, int x, int y) 
        {
            ButtonStd button = UIHelper.createSimpleButton(buttonText, buttonColor);
            button.setAlignment(AlignmentStd.TopLeft);
            button.setRectTransform(new Vector2(x, y), new Vector2(BUTTON_WIDTH, BUTTON_HEIGHT));

            TextStd text = UIHelper.createText("txt");
            // With a top-left pivot and the button's own size, the label covers the whole button
            // and centres its text there.
            text.setPivot(new Vector2(0,1));
            text.setRectTransform(new Vector2(0, 0), new Vector2(BUTTON_WIDTH, BUTTON_HEIGHT));
            text.setAlignment(AlignmentStd.TopLeft);
            text.color = Color.white;
            text.font = TextStyle.LoadFont(Str.create("Arial"));
            text.fontSize = 8;
            text.text = buttonText;
            text.alignment = TextAnchor.MiddleCenter;
            button.addChild(text);            

            return button;
        }
    }
}
