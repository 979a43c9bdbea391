/*
 * Tests for the layout, text wrapping, scrolling, stretching, progress-bar frame choice and
 * show/hide timing of the UI controls. Each test builds one control with BaseObject.createObject
 * or from a pool, drives it through its public calls, checks sizes and positions against numbers
 * traced from the control's fixed margins, and destroys it at the end. The timing test also
 * advances GameTime and pumps GameContext.jobProcessor, so a delayed show fires inside the test.
 */
using ni.animation;
using ni.game.based;
using ni.game.based.ui;
using ni.serialization;
using ni.ui;
using ni.utils.str;
using Tweening;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class PopupTests
    {
        /// <summary>
        /// Compares vectors with a tolerance of 0.0001 on the length of their difference, so float
        /// rounding in layout sums does not fail a test. On failure it reports both vectors.
        /// </summary>
        private static void assertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < 0.0001f, "expected " + expected + ", was " + actual);
        }

        [Fact]
        public void InfoPopupLaidOutPutsContentBetweenItsIndentsAndStretchesItsBackground()
        {
            var popup = BaseObject.createObject<InfoPopupBase>();
            // The control has to be initialized before layout() runs, because layout() places the
            // children that initialize sets up.
            popup.initialize(0, 0, 0f);
            popup.layout();

            BaseObject holder = popup.getChildByName("myContentHolder");
            // The holder sits 0.32 in from the left and 0.28 down from the top, and the popup
            // width is 0.32 + 1.44 + 0.32 = 2.08. That puts the right-bottom corner at x 1.76 =
            // 0.32 + 1.44.
            assertNear(new Vector3(0.32f, -0.28f, -0.01f), holder.transform.localPosition);
            Assert.Equal(1.44f, holder.getWindowWidth(), 4);
            assertNear(new Vector3(1.76f, -1f, 0f), popup.getChildByName("rightBottom").transform.localPosition);
            Assert.Equal(2.08f, popup.getWindowWidth(), 4);
            // The height of 1.28 is the 1 down to the right-bottom corner plus the 0.28 top
            // indent. The background is stretched to the same height.
            Assert.Equal(1.28f, popup.getWindowHeight(), 4);
            var back = popup.getChildByName<Multiline>("myMultilineBack");
            Assert.Equal(1.28f, back.getWindowHeight(), 4);
            Assert.Equal(0.08f, back.myHeights[2], 4);
            // the title (one line high) is centred at the top of the content, itself centred in the holder
            BaseObject title = popup.getChildByName("myTitleHolder");
            Assert.Equal(0.36f, title.getWindowHeight(), 4);
            // The x coordinate is the holder's left edge plus half its 1.44 width, 0.32 + 0.72.
            // The y coordinate is the holder's top minus half the 0.36 title line, -0.28 - 0.18.
            Assert.Equal(0.32f + 0.72f, title.transform.position.x, 4);
            Assert.Equal(-0.28f - 0.18f, title.transform.position.y, 4);
            popup.destroy();
        }

        [Fact]
        public void LobbyPopupTitleWrapsIntoLinesAndItsHolderTakesWholeLineSteps()
        {
            var popup = BaseObject.createObject<rescueteam.ui.LobbyInfoPopup>();
            popup.initialize(0, 0, 0f);
            popup.setTexts("one two three four five six seven");
            var title = popup.getChildByName<NITextContainer>("myTitleHolder");
            // font size 23: 200 points hold 17 characters a line
            Assert.Equal("one two three\nfour five six\nseven", title.Text.getText());
            // Dividing the holder height by one line's 0.36 must give a whole number, so the
            // holder grows in whole-line steps and is never shorter than the wrapped text.
            float steps = title.getWindowHeight() / 0.36f;
            Assert.Equal(System.Math.Round(steps), steps, 3);
            Assert.True(title.getWindowHeight() >= title.Text.getTextHeight());
            popup.destroy();
        }

        [Fact]
        public void SlideAreaShowsTheItemsWithinItsWindowAtItsContentPosition()
        {
            var area = BaseObject.createObject<NISlideAreaNew>();
            area.setWindowHeight(1f);
            IGridLayout grid = area.getContentContainer();
            grid.setGridItemTemplate("Data/Windows/AuthorsBoxLine");
            grid.setParameters(1, 0, 0.1f, 0.1f);
            int provided = 0;
            // The provider callback runs once for each of the ten items, even though only a few
            // item views are visible at a time.
            grid.setup(10, (id, item) => provided++);
            Assert.Equal(10, provided);
            // At the start, in a window 1 high, item 1 has a view and item 3 does not.
            Assert.NotNull(grid.getVisibleItemView(1));
            Assert.Null(grid.getVisibleItemView(3));
            // Moving the content to position 1 brings the last items into view, so item 9 gets a
            // view and item 6 loses its one. The content height of 4.9 is checked as well.
            area.setContentPosition(1f);
            Assert.Null(grid.getVisibleItemView(6));
            Assert.NotNull(grid.getVisibleItemView(9));
            Assert.Equal(4.9f, grid.getWindowHeight(), 4);
            area.destroy();
        }

        [Fact]
        public void MultilineStretchesItsMiddlePartAndItsMeshCoversTheWindow()
        {
            var multiline = BaseObject.createObject<Multiline>();
            multiline.myWidths = new[] { 0f, 0.5f, 0f, 0.5f };
            multiline.myHeights = new[] { 0f, 0.25f, 0f, 0.25f };
            multiline.setWindowWidth(3f);
            multiline.setWindowHeight(1f);
            // The stretched part 2 gets what the two 0.5 end parts leave of the 3 width: 3 - 0.5 -
            // 0.5 = 2.
            Assert.Equal(2f, multiline.getPartWidth(2), 4);
            Bounds bounds = multiline.GetComponent<MeshFilter>().sharedMesh.bounds;
            // A centre of (1.5, -0.5) with a size of (3, 1) means the mesh spans x from 0 to 3 and
            // y from 0 down to -1. It grows right and down from the object's origin.
            assertNear(new Vector3(1.5f, -0.5f, 0f), bounds.center);
            assertNear(new Vector3(3f, 1f, 0f), bounds.size);
            multiline.destroy();
        }

        [Fact]
        public void FormattedLineSetsItsItemsOneAfterAnotherAndClearEmptiesIt()
        {
            var line = BaseObject.createObject<FormattedLine>();
            line.addText("12", Str.create("ArialBoldWhite10"));
            line.addText("345", Str.create("ArialBoldWhite20"));
            BaseObject first = line.getChildByName("text0");
            BaseObject second = line.getChildByName("text1");
            // The second text starts right after the first text's width plus a 0.04 gap. The check
            // uses its window x offset added to its local position.
            Assert.Equal(first.getWindowWidth() + 0.04f, second.transform.localPosition.x + second.getWindowX(), 4);
            Assert.Equal(second.getWindowHeight(), line.getWindowHeight(), 4);
            // The line is as tall as its taller, larger-font item. The shorter first item is moved
            // down by half the height difference, so the two items are centred vertically.
            Assert.Equal(-(line.getWindowHeight() - first.getWindowHeight()) / 2f, first.transform.localPosition.y - first.getWindowY(), 4);
            line.clear();
            Assert.Empty(line.getChildren());
            Assert.Equal(0f, line.getWindowWidth());
            line.destroy();
        }

        [Fact]
        public void ProgressBarShowsTheFrameOfItsFractionAndComesBackFromItsPool()
        {
            Str name = Str.create("testProgressBar");
            var frames = new System.Text.StringBuilder();
            // This builds five identical frames, indices 0 to 4, for a sequence named idle0 with
            // an fps of 0.
            for (int i = 0; i < 5; i++)
                frames.Append(i == 0 ? "" : ",").Append("{\"w\":1,\"h\":0.2,\"cu\":0.2,\"cv\":1}");
            AnimatorRegistry.registerNewObject(JsonSerializer.createFromText(
                "{\"name\":\"testProgressBar\",\"sequences\":[{\"name\":\"idle0\",\"fps\":0,\"frames\":[" + frames + "]}]}"), name);
            ProgressBarControl bar = ProgressBarControl.getFromPool(name);
            bar.setValue(0.5f, false);
            // With the flag false, 0.5 selects frame 2 of frames 0 to 4. With the flag true, 0.25
            // selects frame 3.
            Assert.Equal(2, bar.getCurrentSequenceFrame());
            bar.setValue(0.25f, true);
            Assert.Equal(3, bar.getCurrentSequenceFrame());
            ProgressBarControl.pushToPool(bar);
            // A bar pushed back to the pool is the next one handed out. Once it has been taken,
            // the pool gives out a different bar.
            Assert.Same(bar, ProgressBarControl.getFromPool(name));
            Assert.NotSame(bar, ProgressBarControl.getFromPool(name));
        }

        [Fact]
        public void PopupShowsAfterItsTimeoutAndAWaitingHideIsDoneAtOnceWhenShownAgain()
        {
            var popup = BaseObject.createObject<NIContainer>();
            var timing = new PopupTiming(popup, 100, 100, 0f);
            int shown = 0, hidden = 0;
            // Queueing a hide first and then a show makes the waiting hide's callback run at once,
            // before the show. That is why hidden is 1 right away.
            timing.queueHidePopup(false, () => hidden++);
            timing.queueShowPopup(() => shown++, () => hidden++);
            Assert.Equal(1, hidden);
            // Updates stay locked from the moment the show is queued until the popup has actually
            // been shown.
            Assert.True(timing.LockUpdates);
            GameContext.jobProcessor.Update();
            Assert.Equal(0, shown);
            // A job-processor update alone does not show the popup. The popup appears only after
            // game time has been moved on by 0.2 s and the processor is pumped again.
            GameTime.UpdateDeltaTime(GameTime.RealtimeSinceStartup() + 0.2f);
            GameContext.jobProcessor.Update();
            Assert.Equal(1, shown);
            Assert.False(timing.LockUpdates);
            // Hiding with true runs the hide callback immediately, and hidden goes from 1 to 2.
            timing.queueHidePopup(true, () => hidden++);
            Assert.Equal(2, hidden);
            popup.destroy();
        }
    }
}
