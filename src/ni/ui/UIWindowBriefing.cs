/*
 * A briefing window that plays the foreword named by a static briefing name once a window-loaded
 * event arrives, then calls and clears the app's briefing-completed delegate. On creation it
 * places the next button at the right edge of the 16:9 area. It also adds a child offscreen camera
 * texture with a Gaussian blur whose brightness and radius are driven by tweens. The tweens and
 * the camera texture are destroyed with the window.
 */
using CameraEffects;
using Collections;
using EditorEvents2;
using ni.camera;
using ni.events;
using ni.game.based;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.ui {
    public class UIWindowBriefing : UIWindowBaseObject {
        /// <summary>
        /// Shared by every instance; set it through setBriefingName before loading, since it names
        /// both the foreword played and the window.
        /// </summary>
        private static Str myBriefingName;

        private IListenerHolder listener;

        public UIWindowBriefing() {
            // Registered in the constructor, so the first UIWindowLoadedEvent afterwards starts
            // the foreword whatever window it reports; the handler then stops listening.
            listener = GameContext.eventRouter.registerListener<UIWindowLoadedEvent>(onWindowLoadedHandler);
        }

        private void onWindowLoadedHandler(UIWindowLoadedEvent anEvent) {
            unSerializeScenarios();
            GameContext.getApp().processForeword(myBriefingName, () => {
                // The delegate must be set by the time the foreword completes; clearing it
                // afterwards makes it run once.
                GameContext.getApp().getBriefingCompletedDelegate()();
                GameContext.getApp().setBriefingCompletedDelegate(null);
            });
            listener.unlisten();
        }

        protected override void onCreated() {
            base.onCreated();

            setNextButtonPosition();
            
            OffscreenCameraTexture cameraTex = BaseObject.createObject<OffscreenCameraTexture>(null, true);
            cameraTex.name = "BriefingCameraTexture";
            cameraTex.myTextureSizeX = 4;
            cameraTex.myTextureSizeY = 4;
            cameraTex._onCreated();
            cameraTex.getCamera().cullingMask = ~0x0;
            addChild(cameraTex, default(Vector3), false);
            GaussianBlurEffect blurComponent = cameraTex.addComponent<GaussianBlurEffect>();
            blurComponent._Brightness = 1;
            blurComponent._HorizontalStep = 0.5f;
            blurComponent._VerticalStep = 0.5f;
            blurComponent._Resolution = 2000;
            blurComponent.updateShader();

            ComponentUtils.setZPosition(cameraTex.transform, 11);

            // Two brightness steps played in order as a TweenGroup, each writing the value and
            // refreshing the shader.
            ITweener[] brightnessSteps = new ITweener[] {
                new FloatTween(0.5f, 1.0f, 1.05f, new InterpolateFunction(EaseExponential.Standard), value => {
                    blurComponent._Brightness = (float)value;
                    blurComponent.updateShader();
                }, false),
                new FloatTween(0.1f, 1.05f, 0.8f, new InterpolateFunction(EaseExponential.Standard), value => {
                    blurComponent._Brightness = (float)value;
                    blurComponent.updateShader();
                }, false)
            };
            ITweener tweenBrightness = TweenManager.addTween(new TweenGroup(brightnessSteps, false));
            ITweener tweenBlur = TweenManager.addTween(new FloatTween(0.5f, 0.0f, 30,
                null,
                value => {
                    blurComponent._Radius = (float)value;
                    blurComponent.updateShader();
                }, false));

            // Destroying the window stops both tweens and the camera texture, so their callbacks
            // no longer touch the blur.
            this.addDestroyHandler(() => {
                tweenBlur.destroy(false);
                cameraTex.destroy();
                tweenBrightness.destroy(false);
            }, null);
        }
        
        protected override void onChangeScreenSize(GameEventOne evt) {
            // Only repositions the button; base.onChangeScreenSize is not called, so the
            // blur-screen stretch and the base screen-size handling do not run here.
            setNextButtonPosition();
        }

        private void setNextButtonPosition() {
            SpriteObject buttonBackGround = getChildByName<SpriteObject>("ButtonBackground");
            if (buttonBackGround != null) {
                ComponentUtils.setWorldX(buttonBackGround.transform, CameraUtils.getMaxX16x9() - buttonBackGround.getSize().x / 2);
            }
        }

        public static void setBriefingName(Str name) {
            myBriefingName = name;
        }
        
        public override Str getWindowName() {
            return myBriefingName;
        }
    }
}
