/*
 * Runs a recurring ambient flight. activate schedules a gameplay job after a random delay; the job
 * spawns one animated entity just outside one horizontal edge of the camera view and tweens its x
 * to just outside the other edge. When that tween ends it destroys the entity and schedules the
 * next job, so a new flight is scheduled only after the previous one ends. deactivate cancels the
 * pending job, the running tween and the live entity, and activate calls it first so repeated
 * activation does not stack schedules. setup must run before activate, which reads its delays.
 */
using Audio;
using EditorEvents;
using Editor;
using ni.game.based;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace rescueteam
{
    /// <summary>
    ///     Birds crossing the level now and then: while active, every minDelay..maxDelay ms of gameplay
    ///     one animated object flies over the view from one side to the other, on its layer, at a
    ///     random scale, moving speed units per frame.
    /// </summary>
    public class BirdsHolder
    {
        private Str myAnimatorName;
        private Str mySequence;
        private int myLayer;
        private int myMinDelay;
        private int myMaxDelay;
        private float mySpeed;
        private float myMinScale;
        private float myMaxScale;
        /// <summary>
        /// Pending job between flights; null while a bird is flying or when inactive.
        /// </summary>
        private ScheduledJob myJob;
        private ForwardingEntity myBird;
        private ITweener myFlight;

        public void setup(Str animatorName, Str sequence, int layer, int minDelay, int maxDelay, float speed, float minScale, float maxScale)
        {
            myAnimatorName = animatorName;
            mySequence = sequence;
            myLayer = layer;
            myMinDelay = minDelay;
            myMaxDelay = maxDelay;
            mySpeed = speed;
            myMinScale = minScale;
            myMaxScale = maxScale;
        }

        public void activate()
        {
            // Clears any earlier job, flight and bird before scheduling anew.
            deactivate();
            myJob = GameContext.gameplayProcessor.ScheduleRandom(myMinDelay, myMaxDelay, fly, "birds");
        }

        public void deactivate()
        {
            if (myJob != null)
            {
                GameContext.gameplayProcessor.Cancel(myJob);
                myJob = null;
            }
            if (myFlight != null)
            {
                myFlight.destroy(true);
                myFlight = null;
            }
            if (myBird != null)
            {
                EntityUtils.destroyGameplayEntity(myBird, "");
                myBird = null;
            }
        }

        private void fly()
        {
            Camera camera = GameContext.getCamera();
            // orthographicSize is half the view height, so times aspect gives half the width: size
            // 5 at aspect 1.6 gives 8.
            float halfWidth = camera.orthographicSize * camera.aspect;
            float scale = myMinScale + (myMaxScale - myMinScale) * NIMathUtils.rndFloat();
            // The scale is added as a margin, so larger birds start and end further outside the
            // view: camera x 0, halfWidth 8, scale 0.5 gives -8.5 to 8.5.
            float fromX = camera.transform.position.x - halfWidth - scale;
            float toX = camera.transform.position.x + halfWidth + scale;
            // When the draw gives 0 the ends are swapped and the bird flies right to left.
            if (NIMathUtils.randomNormal(0, 2) == 0)
            {
                float x = fromX;
                fromX = toX;
                toX = x;
            }

            myBird = EELevelObject.createEntityForAnimator(myAnimatorName, mySequence);
            ObjectTransform transform = myBird.GetComponent<ObjectTransform>(ObjectTransform.index);
            transform.SetScale(scale, scale);
            // A random r becomes camera y + orthographicSize * (2r - 1); r = 0.75 puts the bird
            // halfway between the centre and the top edge.
            transform.SetPosition(fromX, camera.transform.position.y + camera.orthographicSize * (NIMathUtils.rndFloat() * 2f - 1f));
            ((EELevelObject) LevelObject.getLevelObject()).addEntity(myLayer, myBird);

            // speed is per frame at 60 frames a second
            FloatTween flight = new FloatTween(Mathf.Abs(toX - fromX) / (mySpeed * 60f), fromX, toX, null, value => transform.x = (float) value, true);
            // The tween's duration is distance over speed * 60 units a second: 17 units at speed
            // 0.1 gives about 2.83 s.
            flight.SetCallback(() =>
            {
                // Fields are cleared before the next flight is scheduled, so a later deactivate
                // does not destroy a finished tween or a removed entity.
                myFlight = null;
                EntityUtils.destroyGameplayEntity(myBird, "");
                myBird = null;
                myJob = GameContext.gameplayProcessor.ScheduleRandom(myMinDelay, myMaxDelay, fly, "birds");
            });
            // Keeps the handle returned by the manager, which deactivate destroys.
            myFlight = TweenManager.addTween(flight);
        }
    }
}
