/*
 * Spawns count independent pieces at the top centre of an entity's bounds and runs two tweens of
 * the same length on each: a hop along a straight line to a random point on a circle of the
 * radius, lifted by a sine arch, and a fade of its alpha from 1 to 0. The end of the hop destroys
 * the piece, and destroying it removes the fade, so neither tween outlives the piece. complete is
 * called right away, not when the pieces land; a count of zero or below spawns nothing.
 */
using Audio;
using Editor;
using EditorEvents;
using ni.animation;
using ni.animation.mesh;
using ni.game.based;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace rescueteam.logic.actions
{
    /// <summary>
    ///     What is harvested springs out of the entity: "count" pieces of the "animator" jump from its top in
    ///     an arc to random points within "radius" over "time" ms, fading, and go.
    /// </summary>
    public class HarvestEffectAction : ActionBase
    {
        private Str myAnimator;
        private int myCount;
        private float myRadius;
        private int myTime;

        public override ActionBase createInstance()
        {
            return new HarvestEffectAction();
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            myAnimator = json.getStr("animator");
            myCount = json.getInt("count", 3);
            myRadius = json.getFloat("radius", 0.5f);
            myTime = json.getInt("time", 600);
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (EntityUtils.isEntityValid(entity) && checkAllConditions(entity))
            {
                BaseObject owner = entity.GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject();
                // The top of the bounds, taken in the owner's local space, is turned into a world
                // point.
                Vector3 start = owner.transform.TransformPoint(new Vector3(0f, owner.calculateMaxAABB().max.y, -0.01f));
                for (int i = 0; i < myCount; i++)
                {
                    MeshAnimator piece = (MeshAnimator)AnimatorRegistry.createFromResource(myAnimator, true);
                    piece.setSequence(piece.getDefaultSequence());
                    GameContext.addToCurrentLevel(piece);
                    piece.transform.position = start;
                    float angle = NIMathUtils.rndFloat() * 2f * Mathf.PI;
                    // The destination lies exactly one radius from the start: angle π/2 with
                    // radius 0.5 lands 0.5 straight up.
                    Vector3 destination = start + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * myRadius;
                    var hop = new FloatTween(myTime / 1000f, 0f, 1f, null, value =>
                    {
                        float k = (float)value;
                        // The lift radius * sin(πk) is 0 at both ends and peaks at the radius when
                        // k is 0.5, so with radius 0.5 the piece is raised 0.5 at mid-flight.
                        piece.transform.position = Vector3.Lerp(start, destination, k) + Vector3.up * (myRadius * Mathf.Sin(Mathf.PI * k));
                    }, true);
                    ITweener fade = TweenFactory.BuildAlphableFadeTween(piece, true, 1f, 0f, myTime / 1000f);
                    hop.SetCallback(piece.destroy);
                    // The hop is not removed here because its own end is what destroys the piece.
                    piece.addDestroyHandler(() => TweenManager.removeTween(fade));
                    TweenManager.addTween(hop);
                    TweenManager.addTween(fade);
                }
            }
            complete();
        }
    }
}
