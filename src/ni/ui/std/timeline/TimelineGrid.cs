/*
 * Draws a horizontal strip of 1000 frame buttons with a frame number every fifth frame, a green
 * current-frame marker, a black bar for timeline length and "o" marks on key frames. Clicking a
 * frame makes it current. Key frames and the last frame keep one rule: the length never ends
 * before the largest key frame, so adding a later key frame extends it, and shortening past a key
 * frame is refused. Owner delegates hear about frame, key-frame and length changes, and
 * notify/callDelegate flags let state be restored without echoing back.
 */
using Audio;
using Collections;
using EditorEvents;
using ni.utils.str;
using UnityEngine;
using UnityEngine.UI;

namespace ni.ui.std.timeline
{
	public class TimelineGrid : PanelStd
    {
        ImageStd myIndicator;
        ImageStd myLengthIndicator;
        /// <summary>
        /// Buttons are created in frame order 0–999, so list index equals frame number. setKeyFrame
        /// relies on this, and frames outside that range have no text to mark.
        /// </summary>
        ActionList<ButtonStd> myButtons = new ActionList<ButtonStd>(8);
        ActionList<TextStd> myButtonTexts = new ActionList<TextStd>(8);

        private int myCurrentFrame;
        private int myLastFrame;
        ActionList<int> myKeyFrames = new ActionList<int>(8);

        const int FRAME_WIDTH = 10;
        const int FRAME_HEIGHT = 20;


        public static TimelineGrid create()
        {
            TimelineGrid grid = new TimelineGrid();
            grid._init(
                "TimelineGrid",
                new Color(0.2f, 0.2f, 0.2f, 1));

            grid.myIndicator = UIHelper.createImage("indicator");
            grid.myIndicator.setAlignment(AlignmentStd.TopLeft);
            grid.myIndicator.setRectTransform(new Vector2(0,0), new Vector2(FRAME_WIDTH, FRAME_WIDTH));

            grid.myIndicator.color = Color.green;
            grid.addChild(grid.myIndicator);

            grid.myLengthIndicator = UIHelper.createImage("lengthIndicator");
            grid.myLengthIndicator.setAlignment(AlignmentStd.TopLeft);
            grid.myLengthIndicator.setRectTransform(new Vector2(0,-FRAME_WIDTH), new Vector2(FRAME_WIDTH, FRAME_WIDTH));

            grid.myLengthIndicator.color = Color.black;
            grid.addChild(grid.myLengthIndicator);
            
            // Only one row is built, so y is always 0.
            for (int y = 0; y < 1; ++y)
            {
                for (int x = 0; x < 1000; ++x)
                {
                    if (x % 5 == 0)
                    {
                        TextStd text = UIHelper.createText("txt");
                        // Each label sits 5 px right of its frame's left edge, one row below the
                        // indicator row.
                        text.setRectTransform(new Vector2(x * FRAME_WIDTH + 5, -FRAME_WIDTH-5), new Vector2(FRAME_WIDTH*2, FRAME_WIDTH));
                        text.setAlignment(AlignmentStd.TopLeft);
                        text.color = Color.white;
                        text.font = TextStyle.LoadFont(Str.create("Arial"));
                        text.fontSize = 8;
                        text.text = x.ToString();
                        text.alignment = TextAnchor.MiddleCenter;
                        grid.addChild(text);
                    }
                    grid.createButton(x, y, x);
                }
            }

            return grid;
        }

        public bool isKeyFrame(int frame) {
            return myKeyFrames.indexOf(frame) != -1;
        }

        IntCallback myCurrentFrameDelegate;
        public void setCurrentFrameDelegate(IntCallback currentFrameDelegate) {
            myCurrentFrameDelegate = currentFrameDelegate;
        }

        IntCallback mySetKeyFrameDelegate;
        IntCallback myResetKeyFrameDelegate;
        public void setKeyFrameDelegate(IntCallback setKeyFrameDelegate, IntCallback resetKeyFrameDelegate) {
            mySetKeyFrameDelegate = setKeyFrameDelegate;
            myResetKeyFrameDelegate = resetKeyFrameDelegate;
        }

        IntCallback myLastFrameDelegate;
        public void setLastFrameDelegate(IntCallback lastFrameDelegate) {
            myLastFrameDelegate = lastFrameDelegate;
        }


        public void setCurrentFrame(int frame, bool callDelegate = true)
        {
            myCurrentFrame = frame;
            // Frame 12 moves the indicator to 120 px.
            myIndicator.setRectTransform(new Vector2(frame * FRAME_WIDTH, 0), new Vector2(10, 10));
            if( myCurrentFrameDelegate != null && callDelegate ) myCurrentFrameDelegate(myCurrentFrame);
        }

        public int getCurrentFrame()
        {
            return myCurrentFrame;
        }

        public int getMaxKeyFrame() {
            // Returns -1 when there are no key frames.
            int max = -1;
            for (int i = 0; i < myKeyFrames.size(); i++) {
                if (myKeyFrames.get(i) > max) {
                    max = myKeyFrames.get(i);
                }
            }
            return max;
        }

        public void setLastFrame(int frame, bool notify = true)
        {
            // The call is ignored, with no delegate call, if any key frame lies past the requested
            // end: with key frames 3 and 8, setLastFrame(5) changes nothing.
            for (int i = 0; i < myKeyFrames.size(); i++) {
                if (myKeyFrames.get(i) > frame)
                {
                    return;
                }
            }
            // The bar covers frames 0 through frame inclusive, so frame 9 gives a 100 px bar.
            myLengthIndicator.setRectTransform(new Vector2(0, -10), new Vector2(FRAME_WIDTH * (frame+1), 10));
            myLastFrame = frame;
            if (myLastFrameDelegate != null && notify) myLastFrameDelegate(frame);
        }

        public void setKeyFrame(int frame, bool isKeyFrame, bool notify = true)
        {
            if( isKeyFrame ) {
                if( myKeyFrames.indexOf(frame) == -1 ) {
                    myKeyFrames.add(frame);
                    myButtonTexts.get(frame).text = "o";
                    int maxKeyFrame = getMaxKeyFrame();
                    // This call always notifies the last-frame delegate, whatever notify is for
                    // the key frame itself.
                    if (myLastFrame < maxKeyFrame ) {
                        setLastFrame(maxKeyFrame);
                    }
                    if( mySetKeyFrameDelegate != null && notify ) mySetKeyFrameDelegate(frame);
                }
            } else  {
                // Delegates fire only if the frame really was a key frame. Removing a key frame
                // never shortens the length.
                if( myKeyFrames.remove(frame) ) {
                    myButtonTexts.get(frame).text = string.Empty;
                    if( myResetKeyFrameDelegate != null && notify ) myResetKeyFrameDelegate(frame);
                }
            }
        }

        
        private void createButton(int x, int y, int frame)
        {
            // Even frames get a 0.4 shade and odd frames 0.5, so neighbouring frames can be told
            // apart.
            float v = ((x%2)*0.1f)+0.4f;
            ButtonStd button = UIHelper.createSimpleButton("button", new Color(v, v, v, 1.0f));
            button.setAlignment(AlignmentStd.TopLeft);
            // Row 0 sits at y = -20, below the indicator row.
            button.setRectTransform(new Vector2(FRAME_WIDTH * x, -20 * y - FRAME_HEIGHT), new Vector2(FRAME_WIDTH, 20));

            ColorBlock cb = button.colors;
            cb.colorMultiplier = 5;
            cb.normalColor = new Color(v, v, v, 1.0f);
            cb.highlightedColor = Color.green;
            button.colors = cb;

            addChild(button);

            TextStd text = UIHelper.createText("txt");
            text.setRectTransform(new Vector2(0, 0), new Vector2(0, 0));
            text.setAlignment(AlignmentStd.StretchStretch);
            text.color = Color.black;
            text.font = TextStyle.LoadFont(Str.create("Arial"));
            text.fontSize = 8;
            text.alignment = TextAnchor.MiddleCenter;
            button.addChild(text);

            button.onClick.AddListener(() =>
            {
                // x is the frame number here, and the owner is notified through setCurrentFrame.
                setCurrentFrame(x);
            });

            myButtonTexts.add(text);
            myButtons.add(button);
        }

        public void reset() {
            // Key frames are removed silently, clearing their marks. The loop walks backwards
            // because each call removes from the list.
            for (int i = myKeyFrames.size()-1; i>=0; --i) {
                setKeyFrame(myKeyFrames.get(i), false, false);
            }
            myKeyFrames.clear();
            setCurrentFrame(0, false);
            // This succeeds because no key frames remain to block a length of 0.
            setLastFrame(0, false);
        }
    }
}
