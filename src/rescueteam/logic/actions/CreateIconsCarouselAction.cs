/*
 * Builds a rotating ring of icons above an entity. A child object placed above the entity's bounds
 * holds one animator per configured name, and a looping tween drives an angle from 0 to 2π each
 * period, moving every icon to evenly spaced points on a flattened ellipse. The tween is removed
 * when the carousel object is destroyed, which happens with its owner or, when a duration is set,
 * through a scheduled job. complete is called whether or not anything was built.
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
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace rescueteam.logic.actions
{
    /// <summary>
    ///     A carousel over the entity: the "icons" (animators, separated by ';') go round an ellipse of
    ///     "radius" once every "period" ms, for "duration" ms (0: as long as the entity is there).
    /// </summary>
    public class CreateIconsCarouselAction : ActionBase
    {
        private Str[] myIcons;
        private float myRadius;
        private int myPeriod;
        private int myDuration;

        public override ActionBase createInstance()
        {
            return new CreateIconsCarouselAction();
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            // Each ';'-separated name becomes one icon.
            myIcons = json.getStr("icons", Str.Empty).split(';');
            myRadius = json.getFloat("radius", 0.4f);
            myPeriod = json.getInt("period", 3000);
            myDuration = json.getInt("duration", 0);
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (EntityUtils.isEntityValid(entity) && checkAllConditions(entity))
            {
                BaseObject owner = entity.GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject();
                BaseObject carousel = BaseObject.createObject<BaseObject>();
                carousel.name = "iconsCarousel";
                // The centre sits one radius above the top of the owner's bounds; the ellipse's
                // vertical half-axis is half the radius, so every icon stays above the bounds.
                owner.addChild(carousel, new Vector3(0f, owner.calculateMaxAABB().max.y + myRadius, -0.01f), false);
                var icons = new MeshAnimator[myIcons.Length];
                for (int i = 0; i < icons.Length; i++)
                {
                    icons[i] = (MeshAnimator)AnimatorRegistry.createFromResource(myIcons[i], true);
                    icons[i].setSequence(icons[i].getDefaultSequence());
                    carousel.addChild(icons[i], Vector3.zero, false);
                }

                // One full turn per period: 3000 ms gives 3 s per revolution.
                ITweener turn = new FloatTween(myPeriod / 1000f, 0f, 2f * Mathf.PI, null, value =>
                {
                    for (int i = 0; i < icons.Length; i++)
                    {
                        // Icons are spread evenly by offset: with 3 icons the offsets are 0, 2π/3
                        // and 4π/3.
                        float angle = (float)value + 2f * Mathf.PI * i / icons.Length;
                        // x uses the full radius and y half of it, so the ellipse is twice as wide
                        // as tall; z shifts by up to ±0.001 with the angle, so icons on one half
                        // of the ring get a different depth from the other half.
                        icons[i].transform.localPosition = new Vector3(Mathf.Cos(angle) * myRadius, Mathf.Sin(angle) * myRadius * 0.5f, Mathf.Sin(angle) * 0.001f);
                    }
                }, true).Play(true);
                // The handler detaches the tween when the carousel is destroyed, whether that is
                // by the scheduled job or with its owner.
                carousel.addDestroyHandler(() => TweenManager.removeTween(turn));
                TweenManager.addTween(turn);
                if (myDuration > 0)
                {
                    // Only a positive duration schedules removal; zero or below leaves the
                    // carousel tied to its owner.
                    GameContext.gameplayProcessor.Schedule(myDuration, carousel.destroy, "iconsCarousel", false, 0);
                }
            }
            complete();
        }
    }
}
