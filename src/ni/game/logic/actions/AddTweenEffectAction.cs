/*
 * Starts a named visual tween on the target entity, chosen by the "effect" string. Each tween is
 * stored in the entity's tween component under a key and added to the TweenManager.
 * pulseBrightness and pulseScale are stopped by a gameplay job after "duration", while clearWater
 * has no timed stop. Unknown effects do nothing, and complete is called right away without waiting
 * for any tween.
 */
using Audio;
using Editor;
using EditorEvents;
using ni.animation;
using ni.events;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.game.logic.actions
{
    public class AddTweenEffectAction : ActionBase
    {
        /// <summary>
        /// Keys under which the tweens are stored in the tween component; they match the effect
        /// strings handled in process.
        /// </summary>
        public static readonly Str str_pulseBrightness = Str.create("pulseBrightness");
        public static readonly Str str_pulseScale = Str.create("pulseScale");
        public static readonly Str str_clearWater = Str.create("clearWater");
        /// <summary>
        /// Delay for the stop job, 1000 when absent, passed straight to Schedule; clearWater does
        /// not use it.
        /// </summary>
        private int myDuration;
        private string myEffect;


        public override ActionBase createInstance()
        {
            return new AddTweenEffectAction();
        }


        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            myDuration = actionJson.getInt("duration", 1000);
            myEffect = actionJson.getString("effect", string.Empty);
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (!EntityUtils.isEntityValid(entity))
            {
                complete();
                return;
            }

            if (checkAllConditions(entity))
            {
                switch (myEffect)
                {
                    case "pulseBrightness":
                        ObjectTransform objectTransform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
                        if (objectTransform != null)
                        {
                            ITweener pulseBrightnessTween =
                                TweenFactory.BuildEffectPulseSequence(objectTransform.GetBaseObject(), false);

                            EntityUtils.addTweenToTweenComponent(entity, str_pulseBrightness, pulseBrightnessTween,
                                false);
                            TweenManager.addTween(pulseBrightnessTween);

                            // The job handle is kept so the destroy handler below can cancel it.
                            var job = GameContext.gameplayProcessor.Schedule(
                                myDuration,
                                () =>
                                {
                                    if (pulseBrightnessTween != null)
                                    {
                                        pulseBrightnessTween.Stop(false);
                                        pulseBrightnessTween.destroy(false);
                                    }
                                }, "stopPulseBrightnessJob", false, 0);

                            // If the base object is destroyed first, the pending stop job is
                            // cancelled and the tween is stopped and destroyed here instead.
                            objectTransform.GetBaseObject().addDestroyHandler(() =>
                            {
                                GameContext.gameplayProcessor.Cancel(job);

                                if (pulseBrightnessTween != null)
                                {
                                    pulseBrightnessTween.Stop(false);
                                    pulseBrightnessTween.destroy(false);
                                }
                            }, null);
                        }

                        break;
                    case "pulseScale":
                        // pulseScale registers no destroy handler; its stop job also removes the
                        // tween from TweenManager before destroying it.
                        ITweener pulseScaleTween =
                            TweenFactory.BuildEntityPulseSequence(entity, true, 1.0f, 0.8f, 1.0f);
                        EntityUtils.addTweenToTweenComponent(entity, str_pulseScale, pulseScaleTween, false);
                        TweenManager.addTween(pulseScaleTween);

                        GameContext.gameplayProcessor.Schedule(myDuration, () =>
                        {
                            if (pulseScaleTween != null)
                            {
                                pulseScaleTween.Stop(false);
                                TweenManager.removeTween(pulseScaleTween);
                                pulseScaleTween.destroy(false);
                            }
                        }, "stopPulseScaleJob", false, 0);
                        break;
                    case "clearWater":
                        Vector3 vector = new Vector3(0.0f, 0.0f, 0.0f);
                        ObjectTransform clearWaterTransform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
                        // Without a transform nothing is started.
                        if (clearWaterTransform == null)
                        {
                            break;
                        }

                        // The HSBA lerp gets a zero vector and fixed numeric arguments; myDuration
                        // is not applied, and this action never stops the tween.
                        ITweener clearWaterTween = TweenFactory.BuildRendererHsbaLerpTween(
                            clearWaterTransform.GetBaseObject().rendererHolder, true,
                            vector,
                            0.0f,
                            1.0f, 3.0f, null);
                        EntityUtils.addTweenToTweenComponent(entity, str_clearWater, clearWaterTween, false);
                        TweenManager.addTween(clearWaterTween);
                        break;
                }
            }

            complete();
        }
    }
}
