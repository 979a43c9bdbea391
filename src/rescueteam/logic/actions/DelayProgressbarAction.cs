/*
 * Holds back the action chain for myTime ms while a pooled progress bar above the entity fills
 * from 0 to 1. complete is called only from the tween's callback, or at once when the entity is
 * invalid or the conditions fail. The same callback hides the bar and returns it to the pool
 * before completing.
 */
using Audio;
using Editor;
using EditorEvents;
using ni.game.based;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.ui;
using ni.utils;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace rescueteam.logic.actions
{
    /// <summary>A delay (time in ms, or "$variable") shown by a work progress bar filling over the entity.</summary>
    public class DelayProgressbarAction : ActionBase
    {
        private int myTime;

        public DelayProgressbarAction(int time = 0)
        {
            myTime = time;
        }

        public override ActionBase createInstance()
        {
            return new DelayProgressbarAction();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            string time = actionJson.getString("time", "");
            // A "$name" value is read from the logic variable once, at load time, so later changes
            // to the variable do not affect the delay; any other value is read as a plain int.
            myTime = time.StartsWith("$") ? GameContext.logicManager.getVariableValueAsInt(Str.create(time.Substring(1))) : actionJson.getInt("time", 0);
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (!EntityUtils.isEntityValid(entity) || !checkAllConditions(entity))
            {
                complete();
                return;
            }

            ObjectTransform objectTransform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            BaseObject owner = objectTransform.GetBaseObject();
            ProgressBarControl progressBar = ProgressBarControl.getFromPool(SystemStrings.str_unitWorkProgressBarControl);
            progressBar.setActive(true);
            owner.addChild(progressBar, new Vector3(0f, owner.calculateMaxAABB().max.y + 0.08f, ProgressBarControl.PROGRESSBAR_Z - objectTransform.z), false);

            // A time of 2500 gives a 2.5 s tween; its 0..1 value goes straight to the bar.
            var tween = new FloatTween(myTime / 1000f, 0f, 1f, null, value => progressBar.setValue((float)value, false), true);
            tween.SetCallback(() =>
            {
                progressBar.setActive(false);
                ProgressBarControl.pushToPool(progressBar);
                complete();
            });
            // Destroying the owner also destroys the tween.
            owner.addDestroyHandler(() => tween.destroy(true));
            TweenManager.addTween(tween);
        }
    }
}
