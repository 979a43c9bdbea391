/*
 * Exercises the standard editor panels and the window manager's input handling through Unity UI
 * objects built in memory, by invoking button click handlers directly and reading back layout,
 * labels and model state. The tests share the static services in GameContext, so each one destroys
 * its panel, removes its listener or closes its windows before it ends.
 */
using System;
using System.Collections.Generic;
using ni.events;
using ni.game.based;
using ni.game.logic;
using ni.ui;
using ni.ui.std;
using ni.ui.std.timeline;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class StdUiTests
    {
        [Fact]
        public void TimelineLaysOutAButtonPerFrameAndKeysTheChosenOne()
        {
            TimelinePanel panel = TimelinePanel.create();
            TimelineGrid grid = panel.getTimelineGrid();
            Button[] frames = grid.gameObject.GetComponentsInChildren<Button>();
            Assert.Equal(1000, frames.Length);
            Assert.Equal(new Vector2(30, -20), ((RectTransform)frames[3].transform).anchoredPosition);
            Text label = frames[3].gameObject.GetComponentInChildren<Text>();
            Assert.Equal(new Vector2(10, 20), ((RectTransform)label.transform).rect.size);

            // Selecting the frame first matters: Add Key keys the grid's current frame, so frame 3
            // becomes a key and its label turns to "o".
            frames[3].onClick.Invoke();
            // The Add Key button is looked up by its child name under the panel, so renaming that
            // child breaks this step.
            panel.gameObject.transform.Find("Add Key").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(3, grid.getCurrentFrame());
            Assert.True(grid.isKeyFrame(3));
            Assert.Equal("o", label.text);
            BaseObject.destroy(panel.gameObject);
        }

        [Fact]
        public void ResourcesBalanceRowOfAResourceShowsItAndItsPlusAddsAStep()
        {
            CalcVarBase wood = GameContext.logicManager.addVariableInt(Str.create("stdTestWood"), SystemStrings.str_resource, 5);
            ResourcesBalancePanel panel = ResourcesBalancePanel.create();
            Button[] buttons = panel.gameObject.GetComponentsInChildren<Button>();
            // The row is found by its label text, name then "=" then value, rather than a fixed
            // index, since its position depends on the other variables in the shared logic
            // manager.
            int row = Array.FindIndex(buttons, b => b.gameObject.GetComponentInChildren<Text>().text == "stdTestWood=5");
            Assert.True(row >= 0);
            Assert.False(buttons[row].enabled);
            // The plus button is the second button after the row's disabled label button, at x 120
            // on the row's line.
            RectTransform plus = (RectTransform)buttons[row + 2].transform;
            Assert.Equal(new Vector2(120, ((RectTransform)buttons[row].transform).anchoredPosition.y), plus.anchoredPosition);

            buttons[row + 2].onClick.Invoke();
            // One press adds a step of 10: 5 becomes 15, and the row's label is refreshed to
            // match.
            Assert.Equal(15, TypeConvert.asInt(wood.getValue()));
            Assert.Equal("stdTestWood=15", buttons[row].gameObject.GetComponentInChildren<Text>().text);
            BaseObject.destroy(panel.gameObject);
        }

        [Fact]
        public void KeysWaitForTheLoadingAndWindowEventsStopAtAModalWindow()
        {
            WindowManager manager = GameContext.windowManager;
            var keys = new List<KeyCode>();
            IListenerHolder holder = GameContext.eventRouter.registerListener<KeyDownEvent>(e => keys.Add(e.myKeyCode));
            // _sys_setup alone does not deliver keys: with F7 held, update sends no KeyDownEvent
            // until initialize has run.
            manager._sys_setup();
            Input.Press(KeyCode.F7);
            manager.update();
            Assert.Empty(keys);
            manager.initialize();
            manager.update();
            // The key is released and the listener removed before asserting, so a failure leaves
            // no held key or stray listener for later tests.
            Input.Release(KeyCode.F7);
            holder.unlisten();
            Assert.Equal(new[] { KeyCode.F7 }, keys);

            UIWindowBaseObject hud = manager.createWindow<UIWindowBaseObject>(WindowType.HUD);
            UIWindowBaseObject popup = manager.createWindow<UIWindowBaseObject>(WindowType.Popup);
            BaseObject hudButton = BaseObject.createObject<BaseObject>();
            hud.addChild(hudButton);
            int hudRuns = 0, popupRuns = 0;
            // While the popup is open, a click on a HUD child is dropped and only the popup's own
            // click runs; once the popup is destroyed the HUD click goes through.
            WindowEvent.btnClick(hudButton, () => hudRuns++);
            WindowEvent.btnClick(popup, () => popupRuns++);
            Assert.Equal(0, hudRuns);
            Assert.Equal(1, popupRuns);
            popup.destroy();
            WindowEvent.btnClick(hudButton, () => hudRuns++);
            Assert.Equal(1, hudRuns);
            hud.destroy();
        }
    }
}
