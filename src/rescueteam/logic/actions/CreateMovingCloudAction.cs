/*
 * Spawns one animator at an entity's world position and tweens it along x toward the right edge of
 * the camera view, far enough that its bounds leave the view, then destroys it. Travel time is
 * distance divided by speed, and nothing is spawned when speed is zero or negative, which keeps
 * that division finite. The tween is detached from the manager when the cloud is destroyed, by
 * whatever path.
 */
using Audio;
using Editor;
using EditorEvents;
using ni.animation;
using ni.animation.mesh;
using ni.camera;
using ni.game.based;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace rescueteam.logic.actions
{
    /// <summary>
    ///     A cloud of the "animator" drifts from the entity to the right at "speed" (units a second), past the
    ///     edge of the view, and goes; with "repeat" it starts again from the entity.
    /// </summary>
    public class CreateMovingCloudAction : ActionBase
    {
        private Str myAnimator;
        private float mySpeed;
        private bool myRepeat;

        public override ActionBase createInstance()
        {
            return new CreateMovingCloudAction();
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            myAnimator = json.getStr("animator");
            mySpeed = json.getFloat("speed", 0.3f);
            myRepeat = json.getBool("repeat", false);
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (EntityUtils.isEntityValid(entity) && checkAllConditions(entity) && mySpeed > 0f)
            {
                MeshAnimator cloud = (MeshAnimator)AnimatorRegistry.createFromResource(myAnimator, true);
                cloud.setSequence(cloud.getDefaultSequence());
                GameContext.addToCurrentLevel(cloud);
                Vector3 start = entity.GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject().transform.position;
                cloud.transform.position = start;
                // The right edge of the view plus the cloud's half-width, minus the start; it is
                // clamped at 0 when the entity is already past it. With maxX 10, extents.x 1 and
                // start x 4 this gives 7, about 23.3 s at speed 0.3.
                float distance = Mathf.Max(0f, CameraUtils.getMaxX() + cloud.calculateMaxAABB().extents.x - start.x);
                // Only x moves; y and z stay at the start, and myRepeat is passed to Play.
                ITweener drift = new FloatTween(distance / mySpeed, start.x, start.x + distance, null,
                    value => cloud.transform.position = new Vector3((float)value, start.y, start.z), true).Play(myRepeat);
                // The tween's end destroys the cloud, which in turn runs the handler below.
                drift.SetCallback(cloud.destroy);
                cloud.addDestroyHandler(() => TweenManager.removeTween(drift));
                TweenManager.addTween(drift);
            }
            complete();
        }
    }
}
