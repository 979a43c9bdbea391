/*
 * Drives UI controls along the same path as a player's input. Each frame, the Host component's
 * Update pumps game tasks, frame updates, the window manager and tweens. The camera tagged
 * MainCamera lets click turn a control's collider centre into a screen point. The static
 * constructor registers the controlsButton animator that the controls name in resName. Each test
 * gets a fresh popup window and adds controls to it from JSON, and Dispose destroys the window,
 * camera and host.
 */
using System;
using System.Collections.Generic;
using ni.animation;
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.game.gameresources.events;
using ni.serialization;
using ni.ui;
using Tweening;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Program.Tests
{
    /// <summary>Controls driven as the player drives them: the host's camera, input and frames.</summary>
    public class ControlsTests : IDisposable
    {
        /// <summary>The per-frame calls of BaseBootManager.Update that carry input to the scene and the windows.</summary>
        private class Host : MonoBehaviour
        {
            private void Update()
            {
                GameContext.updateTasks();
                FrameUpdater.update();
                GameContext.windowManager.update();
                TweenManager.update();
            }
        }

        private readonly GameObject myCamera = new GameObject("Main Camera") { tag = "MainCamera" };
        private readonly GameObject myHost = new GameObject("host");
        private readonly UIWindowBaseObject myWindow;

        static ControlsTests()
        {
            // the state frames: up, hover, down, disabled; a checkbox's second sequence shows it checked
            string frames = "[" + string.Join(",", System.Linq.Enumerable.Repeat("{\"w\":2,\"h\":1,\"cu\":1,\"cv\":1}", 4)) + "]";
            // Two sequences, idle0 and checked, each with the four state frames and fps 0.
            AnimatorRegistry.registerNewObject(JsonSerializer.createFromText("{\"name\":\"controlsButton\",\"sequences\":["
                + "{\"name\":\"idle0\",\"fps\":0,\"frames\":" + frames + "},{\"name\":\"checked\",\"fps\":0,\"frames\":" + frames + "}]}"));
        }

        public ControlsTests()
        {
            myCamera.AddComponent<Camera>();
            // Ten units back on z, so controls at z 0 lie in front of the camera.
            myCamera.transform.position = new Vector3(0f, 0f, -10f);
            myHost.AddComponent<Host>();
            myWindow = GameContext.windowManager.createWindow<UIWindowBaseObject>(WindowType.Popup);
        }

        public void Dispose()
        {
            myWindow.destroy();
            Object.DestroyImmediate(myCamera);
            Object.DestroyImmediate(myHost);
        }

        private T add<T>(string json) where T : BaseObject
        {
            T control = BaseObject.createObject<T>(null, false);
            // Properties come from the JSON before the control joins the window.
            control.unSerialize(JsonSerializer.createFromText(json));
            myWindow.addChild(control);
            return control;
        }

        /// <summary>A left click at the control's screen point: the mouse moves there, the button goes down, then up.</summary>
        private static void click(BaseObject control)
        {
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(control.getHoverCollider().bounds.center));
            // A 0.02 s frame after each step lets the control see the hover, the press and the
            // release separately.
            PlayerLoop.Frame(0.02f);
            Input.Press(KeyCode.Mouse0);
            PlayerLoop.Frame(0.02f);
            Input.Release(KeyCode.Mouse0);
            PlayerLoop.Frame(0.02f);
        }

        [Fact]
        public void ClickedButtonFiresItsActionAndADisabledOneIgnoresIt()
        {
            // resName ties the button to the registered animator, and BUTTON_ACTION is the name
            // its ActionEvent carries.
            var button = add<NIButtonMesh>("{\"name\":\"ok\",\"x\":3,\"y\":1,\"resName\":\"controlsButton\",\"BUTTON_ACTION\":\"testOk\"}");
            var actions = new List<string>();
            IListenerHolder holder = GameContext.eventRouter.registerListener<ActionEvent>(e => actions.Add(e.ACTION + ":" + e.myTarget.name));
            int pressed = 0;
            button.addListener(b => pressed++);

            click(button);
            Assert.Equal(new[] { "testOk:ok" }, actions);
            Assert.Equal(1, pressed);
            // The mouse is still over the button after the release, so it returns to hover.
            Assert.Equal(NIButtonStates.hover, button.getCurrentState());

            button.setEnabled(false);
            click(button);
            // The listener belongs to GameContext's router rather than to this test, so it is
            // removed here.
            holder.unlisten();
            Assert.Single(actions);
            // The click on the disabled button sent no action, and the button stays disabled.
            Assert.Equal(NIButtonStates.disabled, button.getCurrentState());
        }

        [Fact]
        public void ClickedCheckboxTogglesBeforeItsListenersHear()
        {
            var checkbox = add<NICheckboxMesh>("{\"name\":\"hints\",\"resName\":\"controlsButton\"}");
            var heard = new List<bool>();
            checkbox.addListener(b => heard.Add(checkbox.isChecked()));
            click(checkbox);
            click(checkbox);
            // Each listener call already sees the toggled state: true after the first click, false
            // after the second.
            Assert.Equal(new[] { true, false }, heard);
            Assert.Equal(0, checkbox.myMeshAnimator.getCurrentSequenceIndex());
            click(checkbox);
            // Unchecked shows sequence 0 (idle0), and checked shows sequence 1 (checked).
            Assert.Equal(1, checkbox.myMeshAnimator.getCurrentSequenceIndex());
        }

        [Fact]
        public void SpinControlKeepsToItsRangeAndTellsItsChanges()
        {
            var spin = add<NISpinControl>("{\"name\":\"fps\",\"myMinValue\":0,\"myMaxValue\":3,\"myStep\":2,\"myValue\":2,"
                + "\"children\":[{\"class\":\"ni.game.based.text.TextObjectTMP\",\"name\":\"Text\"}]}");
            var heard = new List<float>();
            spin.setOnValueChangeDelegate(value => heard.Add(value));
            // Trace: 2 + 2 = 4 is held to the max of 3. Lowering the max to 2.5 pulls the value
            // down with it. After that, each step is kept in range before the update delegate adds
            // 0.25: 2.5 - 2 = 0.5 gives 0.75, and 0.75 - 2 = -1.25 is raised to 0, which gives
            // 0.25.
            spin.incValue();
            spin.setMaxValue(2.5f, true);
            spin.setOnValueUpdateDelegate(value => value + 0.25f);
            spin.decValue();
            spin.decValue();
            Assert.Equal(new[] { 3f, 2.5f, 0.75f, 0.25f }, heard);
            // The Text child shows the final value.
            Assert.Equal("0.25", spin.getChildByName<ni.game.based.text.TextObjectTMP>("Text").getText());
        }
    }
}
