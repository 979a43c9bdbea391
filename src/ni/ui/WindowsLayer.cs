/*
 * One stack of windows at a fixed z, one per window type in WindowManager; windows added later sit
 * on top and nearer the camera. Adding restacks z and records the layer on the window; removing
 * restacks and lets the manager tell the new top window. A modal layer with an active window takes
 * window events before anything behind it and keeps input from objects of other windows behind it.
 * Stoppable layers can deactivate and reactivate their windows together.
 */
using System.Collections.Generic;
using ni.game.based;
using Tweening;

namespace ni.ui {
    public class WindowsLayer {
        private readonly WindowManager myWindowManager;
        private readonly float myZOffset;
        private readonly bool myIsModal;
        /// <summary>
        /// WindowManager builds only the layers for types up to HUD as stoppable.
        /// </summary>
        private readonly bool myStoppable;

        private readonly List<BaseObject> myWindows = new List<BaseObject>();

        public WindowsLayer(WindowManager windowManager, float zOffset, bool isModal, bool stoppable) {
            myWindowManager = windowManager;
            myStoppable = stoppable;
            myZOffset = zOffset;
            myIsModal = isModal;
        }

        public bool isModal() {
            return myIsModal;
        }

        public void addWindow(BaseObject window) {
            if (myWindows.Contains(window)) {
                GameContext.getLogger(LogLevel.window)?.warn("red", "Window already in WindowManager: " + window.name);
                return;
            }

            GameContext.getLogger(LogLevel.window)?.log("blue", "addWindow: " + window.name);
            myWindows.Add(window);
            window._setWindowLayer(this);
            updateZOffsets();
        }

        public void removeWindow(BaseObject window) {
            int windowIndex = myWindows.IndexOf(window);

            if (windowIndex != -1) {
                GameContext.getLogger(LogLevel.window)?.log("blue", "removeWindow: " + window.name);
                myWindows.RemoveAt(windowIndex);
                updateZOffsets();
                // Only an actual removal notifies the manager, so WindowManager.removeWindow,
                // which asks every layer, causes one close for the layer that held the window.
                myWindowManager.afterRemoveWindow();
            }
        }

        public BaseObject getWindowOnTop() {
            for (int ind = myWindows.Count - 1; ind >= 0; --ind) {
                BaseObject obj = myWindows[ind];
                if (obj != null && obj.isActiveDeeply()) {
                    return obj;
                }
            }

            return null;
        }

        public void updateZOffsets() {
            for (int i = 0; i < myWindows.Count; ++i) {
                BaseObject window = myWindows[i];
                if (window != null) {
                    // Each window steps 4 units nearer than the one below it: with offset 900,
                    // index 0 sits at 900, index 1 at 896 and index 2 at 892.
                    ComponentUtils.setZPosition(window.transform, myZOffset - (i << 2));
                }
            }
        }

        public bool isWindowAccessibleForEvents(BaseObject obj) {
            int window_from_cnt = 0;
            for (int ind = myWindows.Count - 1; ind >= 0; --ind) {
                BaseObject window = myWindows[ind];
                // A window listed here is accessible wherever it stands, even under active
                // windows; only an object not listed is refused, and only by a modal layer with an
                // active window.
                if (window == obj) {
                    return true;
                }

                if (window != null && window.isActiveDeeply()) {
                    window_from_cnt++;
                }
            }

            return !myIsModal || window_from_cnt == 0;
        }

        public bool dispatchEvent(WindowEvent _event) {
            int window_from_cnt = 0;
            for (int ind = myWindows.Count - 1; ind >= 0; --ind) {
                BaseObject window = myWindows[ind];
                // Through events go to every window from top to bottom, active or not, and
                // modality does not stop them; the first window that takes one ends the dispatch.
                if (_event.myIsThrough) {
                    if (window.dispatchEvent(_event)) {
                        return true;
                    }
                    continue;
                }

                bool isActive = window.isActiveDeeply();
                if (isActive && window.dispatchEvent(_event)) {
                    return true;
                }

                // On a modal layer the top active window swallows the event even if it did not
                // take it, so lower windows and the layers behind never see it.
                if (isActive && isModal()) {
                    return true;
                }

                if (isActive) {
                    window_from_cnt++;
                }
            }

            // Reached only when no window took the event and, on a modal layer, none was active,
            // so the manager goes on to the layer behind.
            return myIsModal && window_from_cnt != 0;
        }

        public void removeAllWindows() {
            while (myWindows.Count > 0) {
                int lastIndex = myWindows.Count - 1;

                BaseObject window = myWindows[lastIndex];

                // The window leaves the list before it is destroyed, so its own removeWindow call
                // during destroy finds nothing and no extra close is fired.
                myWindows.RemoveAt(lastIndex);

                // Windows already destroyed are just dropped; an exception from one destroy is
                // registered and the rest are still destroyed.
                if (!GameContext.isDestroyed(window)) {
                    try {
                        window.destroy();
                    } catch (System.Exception e) {
                        GameContext.errorManager.registerException(e, "");
                    }
                }
            }

            myWindows.Clear();
        }

        public void removeWindowsByName(string name) {
            for (int ind = myWindows.Count - 1; ind >= 0; --ind) {
                BaseObject window = myWindows[ind];
                if (window != null && window.name == name) {
                    // Going from the back keeps the indexes below ind valid after the removal, so
                    // every window with the name is destroyed.
                    myWindows.Remove(window);
                    try {
                        window.destroy();
                    } catch (System.Exception e) {
                        GameContext.errorManager.registerException(e, "");
                    }
                }
            }
        }

        public void stopUpdatingWindows() {
            if (!myStoppable) {
                return;
            }

            for (int ind = myWindows.Count - 1; ind >= 0; --ind) {
                BaseObject window = myWindows[ind];
                if (window != null) {
                    window.setActive(false);
                }
            }
        }

        public void startUpdatingWindows() {
            if (!myStoppable) {
                return;
            }

            for (int ind = myWindows.Count - 1; ind >= 0; --ind) {
                BaseObject window = myWindows[ind];
                if (window != null) {
                    window.setActive(true);
                }
            }
        }

        /// <summary>
        /// Reactivates only the topmost non-null window, active or not, and reports whether one was
        /// found.
        /// </summary>
        public bool resetUpdatingWindowsAfterSystemRemoved() {
            for (int ind = myWindows.Count - 1; ind >= 0; --ind) {
                BaseObject window = myWindows[ind];
                if (window != null) {
                    window.setActive(true);
                    return true;
                }
            }

            return false;
        }
    }
}
