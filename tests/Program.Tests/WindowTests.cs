/*
 * Opens, hides and closes windows through the shared window manager and checks which window is on
 * top of each layer and whether events reach windows behind a modal one. The confirmation window
 * is loaded from its data path, and each test destroys what it opened so later tests find the
 * layers as they were.
 */
using ni.animation;
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using Tweening;
using Xunit;

namespace Program.Tests
{
    public class WindowTests
    {
        private static readonly Str str_Confirmation = Str.create("Data/Windows/ConfirmationWindow");

        static WindowTests()
        {
            // the windows' buttons show the game's placeholder art, as the boot reads it
            AnimatorRegistry.loadRegistry();
            AnimatorRegistry.loadObjectsData();
        }

        private static WindowManager manager => GameContext.windowManager;

        [Fact]
        public void WindowOpenedByPathIsOnItsLayerWithItsChildrenAndLeavesWhenClosed()
        {
            int closed = 0;
            IListenerHolder holder = GameContext.eventRouter.registerListener<UIWindowClosedEvent>(e => closed++);
            // Opened by path on the System layer, the window becomes that layer's top and carries
            // its action and cancel buttons; destroying it empties the layer and raises one closed
            // event.
            var window = manager.openWindow<ConfirmationWindowMesh>(str_Confirmation, WindowType.System);
            Assert.Same(window, manager.getLayer(WindowType.System).getWindowOnTop());
            Assert.NotNull(window.getChildByName<NIButtonMesh>("Action_button"));
            Assert.NotNull(window.getChildByName<NIButtonMesh>("Cancel_button"));
            window.destroy();
            holder.unlisten();
            Assert.Null(manager.getLayer(WindowType.System).getWindowOnTop());
            Assert.Equal(1, closed);
        }

        [Fact]
        public void WindowOpensAsTheClassOfTheFabricRegisteredForItsPath()
        {
            // Once a fabric is registered for the path, openWindow builds the window as that
            // fabric's class even when asked only for the base type.
            manager.registerWindowFabric(str_Confirmation, new BaseObjectFabric<ConfirmationWindowMesh>(false, true));
            var window = manager.openWindow<UIWindowBaseObject>(str_Confirmation, WindowType.Popup);
            Assert.IsType<ConfirmationWindowMesh>(window);
            Assert.NotNull(window.getChildByName<NIButtonMesh>("Cancel_button"));
            window.destroy();
        }

        [Fact]
        public void FogGoesWithTheWindowOpenedOverIt()
        {
            var window = manager.openWindowWithFog<ConfirmationWindowMesh>(str_Confirmation, WindowType.SystemTop);
            WindowsLayer layer = manager.getLayer(WindowType.SystemTop);
            Assert.Same(window, layer.getWindowOnTop());
            // hideNow takes the window off the layer at once, and the fog opened with it leaves no
            // window on top.
            window.hideNow();
            Assert.Null(layer.getWindowOnTop());
            window.destroy();
        }

        [Fact]
        public void ModalWindowKeepsEventsFromTheLayersBehindUnlessPumped()
        {
            var back = BaseObject.createObject<UIWindowBaseObject>();
            var child = BaseObject.createObject<DisplayObject>();
            back.addChild(child);
            manager.addWindow(back, WindowType.HUD);
            var modal = BaseObject.createObject<UIWindowBaseObject>();
            modal.setWindowType(WindowType.Popup);
            modal.showNow();
            // Results are kept and asserted only after both windows are destroyed, so a failure
            // leaves no modal window on the shared manager.
            bool blocked = manager.isWindowAccessibleForEvents(child);
            // Pumping the back window through the modal one lets its child receive events again.
            modal.addToDispatcherPump(back);
            bool pumped = manager.isWindowAccessibleForEvents(child);
            modal.destroy();
            bool afterClose = manager.isWindowAccessibleForEvents(child);
            back.destroy();
            Assert.False(blocked);
            Assert.True(pumped);
            Assert.True(afterClose);
        }
    }
}
