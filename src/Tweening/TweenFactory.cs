/*
 * Builds the app's standard frame-based animations as ITweener objects. Each builder reads the
 * target's current scale, position, rotation, alpha or shader colour, and captures it in a
 * closure. The closure writes an eased value back to the target on every update, so the animation
 * is relative to the state at build time. Targets can be a BaseObject, an entity's
 * ObjectTransform, a Unity Transform or a RendererHolder. Multi-step effects are TweenGroups whose
 * steps hand over end to start values, and several of them are played before being returned. Null,
 * dead or invalid targets get FloatTween.Empty() instead of null, and a few builders change the
 * target as soon as they are called.
 */
using System.Collections.Generic;
using App;
using Collections;
using Editor;
using EditorEvents;
using ni.animation;
using ni.game.based;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

namespace Tweening
{
    /// <summary>
    /// Reusable implementations of frame based tweens for common events / interactions
    /// </summary>
    public static class TweenFactory
    {
        /// <summary>
        /// If true, showing a window fades the alpha of its "foreground" children in.
        /// If false, the "foreground" child is lifted and popped instead.
        /// </summary>
        public static readonly bool useAlphaTweenForShowWindows = true;

        public static readonly Str str_pulseScaleForBlockerEntityEffect = Str.create("pulseScaleForBlockerEntityEffect");

        /// <summary>
        /// Amount added to or subtracted from the captured scale at each extreme of
        /// BuildLiveEntityBounceSequence. It is static and not readonly, and the bounce closures
        /// read it on every update, so changing it affects bounces already running.
        /// </summary>
        private static float bounceDelta = 0.1f;

        /// <summary>
        /// Total length of the three bounce phases, split 25% / 50% / 25%. With 1.5 that gives
        /// 0.375, 0.75 and 0.375. It is read only when the bounce group is built.
        /// </summary>
        private static float bounceDuration = 1.5f;

        /// <summary>
        /// Pulse scale of the base object's transform data: 0.6 => 1.06 => 1 when appearing, 0.6 => 1 otherwise
        /// </summary>
        /// <param name="baseObject"></param>
        /// <param name="show"></param>
        /// <param name="duration"></param>
        /// <param name="appear"></param>
        public static ITweener BuildPulseScaleSequence(BaseObject baseObject, bool show, float duration, bool appear)
        {
            // Scale is captured before any tween runs, and every step multiplies these values.
            // With scaleX0 = 2 the appear path goes 1.2 → 2.12 → 2.
            var scaleX0 = baseObject.TransformDataComponent.GetScaleX();
            var scaleY0 = baseObject.TransformDataComponent.GetScaleY();

            ITweener[] tweens;
            // When appearing, a 0.1 settle step follows the main step, and its length does not
            // depend on duration. The second step starts at 1.06, where the first ends, so the
            // scale does not jump between steps.
            if (appear)
            {
                // Each update both sets the scale and calls ApplyTransform. The stored scale
                // values are pushed onto the object every frame, not only at the end.
                tweens = new ITweener[]
                {
                    new FloatTween(duration, 0.6f, 1.06f, new InterpolateFunction(EaseFunctions.QuadOut), _action => { baseObject.TransformDataComponent.SetScale(scaleX0 * (float)_action, scaleY0 * (float)_action); baseObject.TransformDataComponent.ApplyTransform(); }, show),
                    new FloatTween(0.1f, 1.06f, 1f, new InterpolateFunction(EaseFunctions.QuadOut), _action => { baseObject.TransformDataComponent.SetScale(scaleX0 * (float)_action, scaleY0 * (float)_action); baseObject.TransformDataComponent.ApplyTransform(); }, show),
                };
            }
            else
            {
                // The non-appear path is a single 0.6 → 1 step over the full duration, with no
                // overshoot.
                tweens = new ITweener[]
                {
                    new FloatTween(duration, 0.6f, 1f, new InterpolateFunction(EaseFunctions.QuadOut), _action => { baseObject.TransformDataComponent.SetScale(scaleX0 * (float)_action, scaleY0 * (float)_action); baseObject.TransformDataComponent.ApplyTransform(); }, show),
                };
            }

            // The scale is not changed until the group produces its first update, so the object
            // keeps its current size until then.
            return new TweenGroup(tweens, show);
        }

        /// <summary>
        /// Raise the base object's transform data Y from -0.3 below its position back to it
        /// </summary>
        /// <param name="baseObject"></param>
        /// <param name="show"></param>
        /// <param name="gravity"></param>
        public static ITweener BuildRaiseAndFadeSequence(BaseObject baseObject, bool show, float gravity = 0.5f)
        {
            // Only y is animated; x, scale and alpha are left alone. The offset eases from -0.3 to
            // 0 relative to the y captured here, so y ends exactly where it was at build time.
            var y0 = baseObject.TransformDataComponent.y;

            // Y increase to -Y - moving from buttom to the top on the screen
            ITweener tween = new FloatTween(gravity, -0.3f, 0f, new InterpolateFunction(EaseFunctions.QuadOut), _action => { baseObject.TransformDataComponent.y = y0 + (float)_action; baseObject.TransformDataComponent.ApplyTransform(); }, show);

            return new TweenGroup(tween, show);
        }

        /// <summary>
        /// Fade in alpha of all display object children from 0 to their original alpha
        /// </summary>
        /// <param name="baseObject"></param>
        /// <param name="show"></param>
        /// <param name="gravity"></param>
        public static ITweener BuildAlphaFadeSequence(BaseObject baseObject, bool show = false, float gravity = 0.75f)
        {
            // Holds each display child with the alpha it had at build time. Every update rescales
            // from these stored values rather than from the current ones.
            var alphableChildren = new List<Pair<DisplayObject, float>>();
            // Runs at build time, not when the tween plays. Every matching child is set to alpha 0
            // at once, so the foreground disappears as soon as this builder is called. The
            // callback returns true for every child.
            baseObject.forEachChildren<DisplayObject>(child =>
            {
                // The cast through object turns the generic callback argument into a
                // DisplayObject.
                var displayObject = (DisplayObject)(object)child;
                alphableChildren.Add(new Pair<DisplayObject, float>(displayObject, displayObject.getAlpha()));
                // Zeroing happens after the original alpha is saved. Swapping these two lines
                // would store 0 and leave every child invisible.
                displayObject.setAlpha(0);

                return true;
            }, true);

            // The eased 0 → 1 value is a multiplier on each saved alpha. A child that started at
            // 0.8 shows 0.4 at value 0.5 and ends at 0.8. With no display children the list is
            // empty and each update does nothing.
            ITweener tween = new FloatTween(gravity, 0f, 1f, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
            {
                // The whole list is walked on every update, so the cost grows with the number of
                // children.
                for (var i = 0; i < alphableChildren.Count; i++)
                {
                    float alpha0 = alphableChildren[i].getSecond();
                    alphableChildren[i].getFirst().setAlpha(((float)_action) * alpha0);
                }
            }, show);

            return new TweenGroup(tween, show);
        }

        /// <summary>
        /// Scale pop and scroll from buttom - combined tween
        /// </summary>
        /// <param name="baseObject"></param>
        /// <param name="show"></param>
        public static ITweener BuildLiftAndPopSequence(BaseObject baseObject, bool show = false)
        {
            // The original local position is kept, because each update writes an absolute position
            // built from it plus an offset.
            var baseObjectOriginalPosition = baseObject.transform.localPosition;

            // Pre start values before tweens execute - Y to -0.3f below the original, X and Z stay the same.
            baseObject.transform.localPosition = new Vector3(baseObjectOriginalPosition.x, baseObjectOriginalPosition.y - 0.3f, baseObjectOriginalPosition.z);
            // The Unity transform and the TransformDataComponent are both moved 0.3 down
            // immediately, before the tween runs. Only y is written to the data component here,
            // while the update closure later sets x and y together.
            baseObject.TransformDataComponent.y = baseObjectOriginalPosition.y - 0.3f;

            // The outer group receives show, while the two inner FloatTweens are given false.
            var tween = new TweenGroup(new ITweener[]
            {
                new FloatTween(0.5f, 0f, 1f, new InterpolateFunction(EaseExponential.Standard), _action =>
                {
                    // The eased 0 → 1 value drives scale and vertical offset together, so both
                    // finish at the same moment.
                    var alpha = (float)_action;

                    // Set scale
                    var scale = 0.6f + 0.46f * alpha;
                    // Scale here is absolute, not relative to the object's previous scale: 0.6 +
                    // 0.46 × t runs from 0.6 at t = 0 to 1.06 at t = 1, and is 0.83 at t = 0.5.
                    // The z scale is forced to 1.
                    baseObject.transform.localScale = new Vector3(scale, scale, 1f);
                    baseObject.TransformDataComponent.SetScale(scale, scale);

                    // Y increase to -Y - moving from buttom to the top on the screen
                    var yOffset = -0.3f + (0.3f * alpha);
                    // The offset runs from -0.3 to 0, for example -0.15 at t = 0.5, so the object
                    // rises back to its saved position. Both the Unity transform and the data
                    // component are written so they stay in step.
                    baseObject.transform.localPosition = new Vector3(baseObjectOriginalPosition.x, baseObjectOriginalPosition.y + yOffset, baseObjectOriginalPosition.z);
                    baseObject.TransformDataComponent.SetPosition(baseObjectOriginalPosition.x, baseObjectOriginalPosition.y + yOffset);
                }, false),

                new FloatTween(0.1f, 1.06f, 1f, new InterpolateFunction(EaseFunctions2.QuadInOut), _action =>
                {
                    // The second step takes scale from the 1.06 overshoot back to 1 in 0.1, again
                    // as an absolute value. It only touches scale because position already reached
                    // the original in the first step.
                    var scale = (float)_action;
                    baseObject.transform.localScale = new Vector3(scale, scale, 1f);
                    baseObject.TransformDataComponent.SetScale(scale, scale);
                }, false)
            }, show);

            return tween;
        }

        /// <summary>
        /// Find "foreground" child which will be shown with alpha fade or lift and pop.
        /// Used by popup, snackbar managers.
        /// </summary>
        /// <param name="baseObject"></param>
        public static ITweener BuildWindowShowTween(BaseObject baseObject)
        {
            // Only a direct lookup by the exact name "foreground" is done. Windows without such a
            // child get no show animation.
            var foreground = baseObject.getChildByName<DisplayObject>("foreground");
            if (foreground != null)
            {
                // The static readonly flag picks between alpha fading (with the alpha builder's
                // 0.75 duration) and lift-and-pop. Both builders change the foreground immediately
                // when called.
                if (useAlphaTweenForShowWindows)
                {
                    return BuildAlphaFadeSequence(foreground, false, 0.75f);
                }
                else
                {
                    return BuildLiftAndPopSequence(foreground, false);
                }
            }

            // Callers always receive an ITweener object rather than null, even when nothing is
            // animated.
            return FloatTween.Empty();
        }

        /// <summary>
        /// Find "foreground" child which will be animated by local scale.
        /// Used by popup, snackbar managers.
        /// </summary>
        /// <param name="baseObject"></param>
        public static ITweener BuildWindowHideTween(BaseObject baseObject)
        {
            var foreground = baseObject.getChildByName<DisplayObject>("foreground");
            if (foreground != null)
            {
                // Hiding uses the same 0.6 → 1 local scale animation that BuildLocalScaleTween
                // produces.
                return BuildLocalScaleTween(foreground);
            }

            return FloatTween.Empty();
        }

        /// <summary>
        /// Scale pop 0.6 => 1.2 => 1 of the transform local scale
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="tweenAlpha"></param>
        public static ITweener BuildTransformPopSequence(Transform transform, bool tweenAlpha)
        {
            // A null transform yields an empty tween instead of throwing later inside the closure.
            if (transform == null)
            {
                return FloatTween.Empty();
            }

            // Scale is multiplied by the eased value relative to this captured scale. With x = 2
            // the pop goes 1.2 → 2.4 → 2, and z scale is forced to 1.
            var scale = transform.localScale;
            var scaleX0 = scale.x;
            var scaleY0 = scale.y;

            // The first step lasts 0.5 and overshoots to 1.2; the second lasts 0.1 and starts from
            // 1.2, where the first ends. tweenAlpha is passed to both steps and to the group.
            var tween = new TweenGroup(new ITweener[]
            {
                new FloatTween(0.5f, 0.6f, 1.2f, new InterpolateFunction(EaseFunctions.QuadOut), _action => { transform.localScale = new Vector3(scaleX0 * (float)_action, scaleY0 * (float)_action, 1f); }, tweenAlpha),
                new FloatTween(0.1f, 1.2f, 1f, new InterpolateFunction(EaseFunctions2.QuadInOut), _action => { transform.localScale = new Vector3(scaleX0 * (float)_action, scaleY0 * (float)_action, 1f); }, tweenAlpha)
            }, tweenAlpha);

            return tween;
        }

        /// <summary>
        /// Scale the transform from 0.01 to its original local scale
        /// </summary>
        /// <param name="transform"></param>
        public static ITweener BuildTransformDropTween(Transform transform, bool tweenAlpha, float gravity = 0.5f)
        {
            // Returns an empty tween for a null transform. Otherwise the target is scaled from 1%
            // of its captured size back up to 100%.
            if (transform == null)
            {
                return FloatTween.Empty();
            }

            var scale = transform.localScale;
            var scaleX0 = scale.x;
            var scaleY0 = scale.y;

            // The single tween is still wrapped in a TweenGroup, so the return value is a group
            // like the multi-step builders.
            var tween = new TweenGroup(new ITweener[]
            {
                new FloatTween(gravity, 0.01f, 1f, new InterpolateFunction(EaseExponential.Standard),
                    _action =>
                    {
                        // Unity's overloaded == makes a destroyed transform compare equal to null.
                        // This check stops updates on an object destroyed mid-tween.
                        if (transform != null)
                        { transform.localScale = new Vector3(scaleX0 * (float)_action, scaleY0 * (float)_action, 1f); }
                    }, tweenAlpha)
            }, tweenAlpha);

            return tween;
        }

        /// <summary>
        /// Scale the base object's local scale by 0.6 => 1
        /// </summary>
        /// <param name="baseObject"></param>
        public static ITweener BuildLocalScaleTween(BaseObject baseObject)
        {
            // The full Vector3 is captured, so z scale is preserved, unlike the pop builders that
            // force z to 1. There is no null check on baseObject.
            var scale = baseObject.transform.localScale;

            // Fixed length 0.9, scaling 60% → 100% of the captured local scale. The false flag is
            // passed straight to FloatTween.
            var tween = new FloatTween(0.9f, 0.6f, 1f, new InterpolateFunction(EaseExponential.Standard), _action =>
            {
                baseObject.transform.localScale = new Vector3(scale.x * (float)_action, scale.y * (float)_action, scale.z);
            }, false);

            return tween;
        }

        /// <summary>
        /// Scale the transform from its original local scale to 0.01
        /// </summary>
        /// <param name="transform"></param>
        public static ITweener BuildTransformStretchTween(Transform transform, bool tweenAlpha, float gravity = 0.5f)
        {
            // This is the reverse of BuildTransformDropTween: the same structure with start and
            // finish swapped, 1 → 0.01.
            if (transform == null)
            {
                return FloatTween.Empty();
            }

            var scale = transform.localScale;
            var scaleX0 = scale.x;
            var scaleY0 = scale.y;

            // At the end the scale is left at 1% of its captured value, not restored.
            var tween = new TweenGroup(new ITweener[]
            {
                new FloatTween(gravity, 1f, 0.01f, new InterpolateFunction(EaseExponential.Standard),
                    _action =>
                    {
                        if (transform != null)
                        { transform.localScale = new Vector3(scaleX0 * (float)_action, scaleY0 * (float)_action, 1f); }
                    }, tweenAlpha)
            }, tweenAlpha);

            return tween;
        }

        /// <summary>
        ///  Tweening scale of the entity's transform data
        /// </summary>
        /// <param name="entity"></param>
        public static ITweener BuildEntityRangeTween(ForwardingEntity entity, float start, float finish, bool tweenAlpha = false, float gravity = 0.5f)
        {
            // EntityUtils.isEntityValid gates the build. An invalid entity gets an empty tween,
            // and no component lookup is attempted.
            if (!EntityUtils.isEntityValid(entity))
            {
                return FloatTween.Empty();
            }

            // The ObjectTransform is looked up by its index. Without one there is nothing to
            // scale, so an empty tween is returned.
            var transformDataComponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            if (transformDataComponent == null)
            {
                return FloatTween.Empty();
            }

            // start and finish are factors of this captured scale. For example start 0.5, finish 1
            // on scale 2 goes 1 → 2.
            var scaleX0 = transformDataComponent.GetScaleX();
            var scaleY0 = transformDataComponent.GetScaleY();

            // Only SetScaleX and SetScaleY are called. Unlike BuildPulseScaleSequence,
            // ApplyTransform is not called here.
            return new FloatTween(gravity, start, finish, new InterpolateFunction(EaseFunctions.QuadOut),
                _action =>
                {
                    transformDataComponent.SetScaleX(scaleX0 * (float)_action);
                    transformDataComponent.SetScaleY(scaleY0 * (float)_action);
                }, tweenAlpha);
        }

        /// <summary>
        /// Tweening local scale for transform
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="start"></param>
        /// <param name="finish"></param>
        /// <param name="tweenAlpha"></param>
        /// <param name="gravity"></param>
        /// <returns></returns>
        public static ITweener BuildTransformRangeTween(Transform transform, float start, float finish, bool tweenAlpha = false, float gravity = 0.5f)
        {
            if (transform == null)
            {
                return FloatTween.Empty();
            }

            // The whole captured scale is kept, so z stays unchanged while x and y are multiplied.
            var scale0 = transform.localScale;

            return new FloatTween(gravity, start, finish, new InterpolateFunction(EaseFunctions.QuadOut),
                _action =>
                {
                    if (transform != null)
                    {
                        // The transform is checked again on each update because it may be
                        // destroyed after the tween was built.
                        transform.localScale = new Vector3(scale0.x * (float)_action, scale0.y * (float)_action, scale0.z);
                    }
                }, tweenAlpha);
        }

        /// <summary>
        /// Tweening uniform local scale for transform
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="start"></param>
        /// <param name="finish"></param>
        /// <param name="tweenAlpha"></param>
        /// <param name="gravity"></param>
        /// <returns></returns>
        public static ITweener BuildTransformFlipTween(Transform transform, float start, float finish, bool tweenAlpha = false, float gravity = 0.5f)
        {
            if (transform == null)
            {
                return FloatTween.Empty();
            }

            // The eased value is written as an absolute uniform scale, not a factor of the current
            // scale. A start of 1 and a finish of -1 would pass through 0 and mirror the object. z
            // is fixed at 1.
            return new FloatTween(gravity, start, finish, new InterpolateFunction(EaseFunctions.QuadOut),
                _action =>
                {
                    if (transform != null)
                    {
                        transform.localScale = new Vector3((float)_action, (float)_action, 1f);
                    }
                }, tweenAlpha);
        }

        /// <summary>
        /// Tween local rotation Z axis only by full circles for transform
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static FloatTween BuildTransformRotationTween(Transform transform, float start = 1f, float finish = 0.8f)
        {
            // Only the captured Euler z is offset. x and y keep the values they had at build time.
            var rotation0 = transform.localRotation.eulerAngles;
            // The finish parameter is passed in the first argument position, where the other
            // builders pass a duration. The value runs from 0 to start. With the defaults that is
            // 0 → 1 over 0.8.
            return new FloatTween(finish, 0f, start, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
            {
                // The value counts turns: each 1.0 adds 360 degrees to z, so the default start of
                // 1 gives one full turn.
                transform.localRotation = Quaternion.Euler(rotation0.x, rotation0.y, rotation0.z + (((float)_action) * 360));
            }, false);
        }

        /// <summary>
        /// Tween local rotation Z axis only from start => finish for base object
        /// </summary>
        /// <param name="baseObject"></param>
        /// <returns></returns>
        public static FloatTween BuildRotationTween(BaseObject baseObject, float start, float finish, float gravity = 0.8f, InterpolateFunction ease = null)
        {
            if (ease == null)
            {
                ease = new InterpolateFunction(EaseFunctions2.QuadInOut);
            }

            // Only x and y of the captured rotation are used. z is replaced outright, so start and
            // finish are absolute angles in degrees, not offsets.
            var rotation0 = baseObject.transform.localRotation.eulerAngles;
            return new FloatTween(gravity, start, finish, ease, _action =>
            {
                // Quaternion.Euler takes degrees, so start 0 and finish 90 turn the object a
                // quarter turn.
                baseObject.transform.localRotation = Quaternion.Euler(rotation0.x, rotation0.y, (float)_action);
            }, false);
        }

        /// <summary>
        /// Bounce local scale of a live base object
        /// </summary>
        /// <param name="baseObject"></param>
        public static ITweener BuildLocalScaleBounceTween(BaseObject baseObject)
        {
            // The captured local scale is the base for the multiplier. z scale is forced to 1 on
            // every update.
            var localScale0 = baseObject.transform.localScale;

            // Start and finish are both 1, so any bounce in between comes from the ease returned
            // by EaseFactory.Create. The length is the literal 1.5 here, not the bounceDuration
            // field.
            return new FloatTween(1.5f, 1f, 1f, EaseFactory.Create(1.2f, 0.5f), _action =>
            {
                // Updates stop once the object is null or no longer alive, leaving its last scale
                // in place.
                if (baseObject != null && baseObject.isAlive())
                {
                    baseObject.transform.localScale = new Vector3(localScale0.x * (float)_action, localScale0.y * (float)_action, 1f);
                }
            }, false);
        }

        /// <summary>
        /// Tween transform position
        /// </summary>
        public static FloatTween BuildTransformMoveTween(Transform transform, Vector3 destination, bool tweenAlpha = false, float gravity = 0.5f)
        {
            if (transform == null)
            {
                return FloatTween.Empty();
            }

            // Uses world position, not local position, captured once, so the move is a straight
            // linear interpolation from here to destination.
            var position = transform.position;
            var x0 = position.x;
            var y0 = position.y;
            var z0 = position.z;

            return new FloatTween(gravity, 0f, 1f, new InterpolateFunction(EaseExponential.Standard),
                _action =>
                {
                    // x and y go through NIMathUtils.roundXdigits with 2, while z is interpolated
                    // unrounded.
                    transform.position = new Vector3(
                        NIMathUtils.roundXdigits(x0 + (destination.x - x0) * (float)_action, 2),
                        NIMathUtils.roundXdigits(y0 + (destination.y - y0) * (float)_action, 2),
                        z0 + (destination.z - z0) * (float)_action
                    );
                }, tweenAlpha);
        }

        /// <summary>
        /// Tween transform from x0 to destination
        /// Also jump
        /// </summary>
        public static FloatTween BuildTransformHopTween(Transform transform, Vector3 destination, bool tweenAlpha = false, float gravity = 0.5f)
        {
            if (transform == null)
            {
                return FloatTween.Empty();
            }

            // Same start capture as BuildTransformMoveTween. The difference is the arc added to y
            // below.
            var position = transform.position;
            var x0 = position.x;
            var y0 = position.y;
            var z0 = position.z;

            return new FloatTween(gravity, 0f, 1f, new InterpolateFunction(EaseExponential.Standard),
                _action =>
                {
                    // The arc term 2·sin(π·t) is 0 at t = 0 and t = 1, so endpoints match a
                    // straight move. At t = 0.5 y is 2 units below the straight line.
                    transform.position = new Vector3(
                        NIMathUtils.roundXdigits(x0 + (destination.x - x0) * (float)_action, 2),
                        NIMathUtils.roundXdigits(y0 + (destination.y - y0) * (float)_action - 2 * Mathf.Sin(Mathf.PI * (float)_action), 2),
                        z0 + (destination.z - z0) * (float)_action
                    );
                }, tweenAlpha);
        }

        /// <summary>
        /// Tween transform data position of the specified entity with a jump.
        /// </summary>
        /// <param name="entity"></param>
        public static FloatTween BuildEntityMoveTween(ForwardingEntity entity, Vector3 destination, bool tweenAlpha = false, float gravity = 0.5f)
        {
            if (!EntityUtils.isEntityValid(entity))
            {
                return FloatTween.Empty();
            }

            var transformDataComponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            if (transformDataComponent == null)
            {
                return FloatTween.Empty();
            }

            // Only x and y are captured. z is not interpolated; it is set to destination.z on
            // every update.
            var x0 = transformDataComponent.x;
            var y0 = transformDataComponent.y;

            return new FloatTween(gravity, 0f, 1f, new InterpolateFunction(EaseExponential.Standard),
                _action =>
                {
                    transformDataComponent.x = NIMathUtils.roundXdigits(x0 + (destination.x - x0) * (float)_action, 2);
                    // This uses the same subtracted arc as BuildTransformHopTween, but it writes
                    // the entity's ObjectTransform fields instead of a Unity transform.
                    transformDataComponent.y = NIMathUtils.roundXdigits(y0 + (destination.y - y0) * (float)_action - 2 * Mathf.Sin(Mathf.PI * (float)_action), 2);
                    // z jumps to the destination on the first update rather than moving gradually.
                    transformDataComponent.z = destination.z;
                }, tweenAlpha);
        }

        /// <summary>
        /// Tween transform data position of the specified entity
        /// Also jump down or up, chosen at random
        /// </summary>
        public static FloatTween BuildEntityRandomHopTween(ForwardingEntity entity, Vector3 destination, bool tweenAlpha = false, float gravity = 0.5f)
        {
            if (!EntityUtils.isEntityValid(entity))
            {
                return FloatTween.Empty();
            }

            var transformDataComponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            if (transformDataComponent == null)
            {
                return FloatTween.Empty();
            }

            var x0 = transformDataComponent.x;
            var y0 = transformDataComponent.y;

            // The arc direction is picked once at build time. If randomNormal(0, 2) returns 0 the
            // arc is subtracted from y, otherwise it is added. Both branches use
            // EaseExponential.easeInOut, not the Standard ease of the other hop builders.
            if (NIMathUtils.randomNormal(0, 2) == 0) // dynamic random to type of movement
            {
                return new FloatTween(gravity, 0f, 1f, new InterpolateFunction(EaseExponential.easeInOut),
                _action =>
                {
                    transformDataComponent.x = NIMathUtils.roundXdigits(x0 + (destination.x - x0) * (float)_action, 2);
                    transformDataComponent.y = NIMathUtils.roundXdigits(y0 + (destination.y - y0) * (float)_action - 2 * Mathf.Sin(Mathf.PI * (float)_action), 2);
                    transformDataComponent.z = destination.z;
                }, tweenAlpha);
            }
            else
            {
                return new FloatTween(gravity, 0f, 1f, new InterpolateFunction(EaseExponential.easeInOut),
                _action =>
                {
                    transformDataComponent.x = NIMathUtils.roundXdigits(x0 + (destination.x - x0) * (float)_action, 2);
                    // This branch is identical to the first except that the 2·sin(π·t) arc is
                    // added rather than subtracted, bending the path the other way.
                    transformDataComponent.y = NIMathUtils.roundXdigits(y0 + (destination.y - y0) * (float)_action + 2 * Mathf.Sin(Mathf.PI * (float)_action), 2);
                    transformDataComponent.z = destination.z;
                }, tweenAlpha);
            }
        }

        /// <summary>
        /// Relative tween position from start offset to destination offset around the parent's position
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="parentTransform"> from this parent we will get original position and tween from this position with start offset to destination offset </param>
        /// <param name="start"></param>
        /// <param name="destination"></param>
        public static ITweener BuildParentRelativeMoveTween(Transform transform, Transform parentTransform, Vector2 start, Vector2 destination, bool tweenAlpha = false, float gravity = 0.5f, InterpolateFunction ease = null)
        {
            if (ease == null)
            {
                ease = new InterpolateFunction(EaseFunctions2.QuadInOut);
            }

            // The ease defaults to QuadInOut when null. The value runs 0 → 1 and blends the start
            // offset into the destination offset.
            return new FloatTween(gravity, 0f, 1f, ease, _action =>
                {
                    // The parent's position is read on every update, so the moving object follows
                    // a parent that moves during the tween. With start (0, 1), destination (0, 3)
                    // and t = 0.5 it sits 2 above the parent. The transform's own current z is
                    // kept.
                    transform.position = new Vector3(NIMathUtils.roundXdigits(parentTransform.position.x + start.x + (destination.x - start.x) * (float)_action, 2), // x
                                                    NIMathUtils.roundXdigits(parentTransform.position.y + start.y + (destination.y - start.y) * (float)_action, 2), // y
                                                    transform.position.z); // z
                }, tweenAlpha);
        }

        /// <summary>
        /// Tween alphable object alpha
        /// </summary>
        /// <param name="alphableObject"></param>
        /// <returns></returns>
        public static ITweener BuildAlphableFadeTween(IAlphable alphableObject, bool tweenAlpha, float alpha0, float alphaFinish, float gravity = 0.5f, InterpolateFunction ease = null)
        {
            if (ease == null)
            {
                ease = new InterpolateFunction(EaseFunctions2.QuadInOut);
            }

            // alpha0 and alphaFinish are the actual alpha values written, not multipliers of an
            // existing alpha.
            return new FloatTween(gravity, alpha0, alphaFinish, ease, _action =>
            {
                // A null object only skips updates. The tween itself is still built and runs.
                if (alphableObject != null)
                {
                    alphableObject.setAlpha((float)_action);
                }
            }, tweenAlpha);
        }

        /// <summary>
        /// Pulse alpha for damage.
        /// </summary>
        /// <param name="baseObject"></param>
        /// <returns></returns>
        public static ITweener BuildEffectFadeSequence(BaseObject baseObject, bool tweenAlpha)
        {
            // This is two steps: a 0.5 rise of the effect's third HSBA component from 0 to 1, then
            // a 0.25 fall back to 0.
            var tween = new TweenGroup(new ITweener[]
            {
                new FloatTween(0.5f, 0f, 1f, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                    {
                        if (baseObject == null || baseObject.rendererHolder == null || !baseObject.isAlive())
                        { return; }

                        var alpha = (float)_action;
                        var effectHSBA = baseObject.rendererHolder.getEffectHSBA();
                        // Only the first step also sets the renderer's own alpha. After the second
                        // step that alpha stays at 1 while the effect component returns to 0.
                        baseObject.rendererHolder.setAlpha(alpha);
                        baseObject.rendererHolder.setEffectHSBA(new Vector4(effectHSBA.x, effectHSBA.y, alpha, effectHSBA.w));
                        baseObject.rendererHolder.updateShader();
                    }
                    , tweenAlpha),
                new FloatTween(0.25f, 1f, 0f, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                    {
                        // Each step rechecks the object, its renderer holder and isAlive, so a
                        // destroyed target just stops receiving updates.
                        if (baseObject == null || baseObject.rendererHolder == null || !baseObject.isAlive())
                        { return; }

                        var alpha = (float)_action;
                        var effectHSBA = baseObject.rendererHolder.getEffectHSBA();
                        // The effect HSBA is re-read every frame, so x, y and w keep any changes
                        // made elsewhere while only z is animated.
                        baseObject.rendererHolder.setEffectHSBA(new Vector4(effectHSBA.x, effectHSBA.y, alpha, effectHSBA.w));
                        baseObject.rendererHolder.updateShader();
                    }, tweenAlpha),
            }, tweenAlpha);

            return tween;
        }

        /// <summary>
        /// Tween the brightness component of the renderer holder's HSBA.
        /// </summary>
        /// <param name="rendererHolder"></param>
        /// <param name="show"></param>
        /// <param name="alpha0"></param>
        /// <param name="alphaFinish"></param>
        /// <param name="gravity"></param>
        /// <param name="ease"></param>
        /// <returns></returns>
        public static ITweener BuildRendererHsbaFadeTween(RendererHolder rendererHolder, bool show, float alpha0, float alphaFinish, float gravity = 0.5f, InterpolateFunction ease = null)
        {
            if (ease == null)
            {
                ease = new InterpolateFunction(EaseFunctions2.QuadInOut);
            }

            return new FloatTween(gravity, alpha0, alphaFinish, ease, _action =>
            {
                var alpha = (float)_action;
                if (rendererHolder != null)
                {
                    // The current HSBA is read on every update, and only its z component, labelled
                    // B in the lerp builder, is replaced by the eased value. alpha0 and
                    // alphaFinish are therefore the z range, despite their names.
                    var hsba = rendererHolder.getHSBA();
                    rendererHolder.setHSBA(new Vector4(hsba.x, hsba.y, alpha, hsba.w));
                    rendererHolder.updateShader();
                }
            }, show);
        }

        /// <summary>
        /// Tween effect hsba towards the finish one, keeping the original alpha.
        /// </summary>
        /// <param name="rendererHolder"></param>
        /// <param name="show"></param>
        /// <param name="alpha0"></param>
        /// <param name="alphaFinish"></param>
        /// <param name="gravity"></param>
        /// <param name="ease"></param>
        /// <returns></returns>
        public static ITweener BuildRendererEffectHsbaTween(RendererHolder rendererHolder, bool show, Vector3 finishHSBA, float alpha0, float alphaFinish, float gravity = 0.5f, InterpolateFunction ease = null)
        {
            if (ease == null)
            {
                ease = new InterpolateFunction(EaseFunctions2.QuadInOut);
            }

            // w is taken from the renderer's main HSBA at build time, not from its effect HSBA.
            // rendererHolder is used without a null check.
            var originalHSBA = rendererHolder.getHSBA();
            return new FloatTween(gravity, alpha0, alphaFinish, ease, _action =>
            {
                // The effect colour is finishHSBA scaled by the eased value. With finish (0.2,
                // 0.4, 1) and value 0.5 the effect gets (0.1, 0.2, 0.5) and the original w.
                rendererHolder.setEffectHSBA(new Vector4(finishHSBA.x * (float)_action, finishHSBA.y * (float)_action, finishHSBA.z * (float)_action, originalHSBA.w));
                rendererHolder.updateShader();
            }, show);
        }

        /// <summary>
        /// Tween from original hsba to destination one, keeping the original alpha.
        /// </summary>
        /// <param name="rendererHolder"></param>
        /// <param name="show"></param>
        /// <param name="alpha0"></param>
        /// <param name="alphaFinish"></param>
        /// <param name="gravity"></param>
        /// <param name="ease"></param>
        /// <returns></returns>
        public static ITweener BuildRendererHsbaLerpTween(RendererHolder rendererHolder, bool show, Vector3 finishHSBA, float alpha0, float alphaFinish, float gravity = 0.5f, InterpolateFunction ease = null)
        {
            if (ease == null)
            {
                ease = new InterpolateFunction(EaseFunctions2.QuadInOut);
            }

            // The start colour is fixed here. Later changes to the HSBA by other code are
            // overwritten by every update.
            var originalHSBA = rendererHolder.getHSBA();
            return new FloatTween(gravity, alpha0, alphaFinish, ease, _action =>
            {
                // Linear interpolation from the captured HSBA toward finishHSBA, with w kept. With
                // alpha0 = 0 and alphaFinish = 0.5 the colour stops halfway. Values above 1 would
                // overshoot the target.
                rendererHolder.setHSBA(new Vector4(originalHSBA.x + ((finishHSBA.x - originalHSBA.x) * ((float)_action)), // H
                                                   originalHSBA.y + ((finishHSBA.y - originalHSBA.y) * ((float)_action)), // S
                                                   originalHSBA.z + ((finishHSBA.z - originalHSBA.z) * ((float)_action)), // B
                                                   originalHSBA.w)); // A
                rendererHolder.updateShader();
            }, show);
        }

        /// <summary>
        /// Tween for renderer holder's effect RGBT from original state to finish one
        /// </summary>
        /// <param name="rendererHolder"></param>
        /// <param name="show"></param>
        /// <param name="finishRGBT"></param>
        /// <param name="alpha0"></param>
        /// <param name="alphaFinish"></param>
        /// <param name="gravity"></param>
        /// <param name="ease"></param>
        /// <returns></returns>
        public static ITweener BuildRendererRgbtLerpTween(RendererHolder rendererHolder, bool show, Vector4 finishRGBT, float alpha0, float alphaFinish, float gravity = 0.5f, InterpolateFunction ease = null)
        {
            if (ease == null)
            {
                ease = new InterpolateFunction(EaseFunctions2.QuadInOut);
            }

            // The starting point comes from getRGBT, while updates are written through
            // setEffectRGBT.
            var originalRGBT = rendererHolder.getRGBT();
            return new FloatTween(gravity, alpha0, alphaFinish, ease, _action =>
            {
                // Same interpolation pattern as the HSBA lerp. R, G and B move from the captured
                // values toward finishRGBT, and the fourth component stays at its captured value.
                rendererHolder.setEffectRGBT(new Vector4(originalRGBT.x + ((finishRGBT.x - originalRGBT.x) * ((float)_action)), // R
                                                   originalRGBT.y + ((finishRGBT.y - originalRGBT.y) * ((float)_action)), // G
                                                   originalRGBT.z + ((finishRGBT.z - originalRGBT.z) * ((float)_action)), // B
                                                   originalRGBT.w)); // T
                rendererHolder.updateShader();
            }, show);
        }

        /// <summary>
        /// Scale 0.6 => 1.2 for the entity's transform data while fading its HSBA alpha out
        /// </summary>
        /// <param name="entity"></param>
        public static ITweener BuildLiveEntityScaleTween(Entity entity, bool tweenAlpha)
        {
            // The entity must exist and be alive, and must have an ObjectTransform. Otherwise an
            // empty tween is returned.
            if (entity == null || !entity.isAlive())
            {
                return FloatTween.Empty();
            }

            var tdc = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            if (tdc == null)
            {
                return FloatTween.Empty();
            }

            // GetBaseObject is used to reach the renderer holder for the alpha part.
            var baseObject = tdc.GetBaseObject();
            var scaleX0 = tdc.GetScaleX();
            var scaleY0 = tdc.GetScaleY();
            // Whether to fade is decided once at build time. The update also rechecks the renderer
            // holder and isAlive before touching it.
            var updateAlpha = baseObject.rendererHolder != null;

            return new TweenGroup(new ITweener[]
            {
                new FloatTween(0.5f, 0.6f, 1.2f, new InterpolateFunction(EaseFunctions.QuadOut),
                    _action =>
                    {
                        if (tdc != null)
                        {
                            tdc.SetScaleX(scaleX0 * (float)_action);
                            tdc.SetScaleY(scaleY0 * (float)_action);
                        }
                        else if (baseObject != null)
                        {
                            baseObject.transform.localScale = new Vector3(scaleX0 * (float)_action, scaleY0 * (float)_action, 1f);
                        }

                        if (updateAlpha && baseObject != null && baseObject.rendererHolder != null && baseObject.isAlive())
                        {
                            // This maps the 0.6 → 1.2 scale factor to alpha 1 → 0.05. At 0.9 it
                            // gives 1 - 0.95 × 0.5 = 0.525, so the entity grows as it fades. The
                            // value goes to the HSBA w component.
                            float alpha = 1f - 0.95f * (((float)_action - 0.6f) / 0.6f);
                            var hsba = baseObject.rendererHolder.getHSBA();
                            baseObject.rendererHolder.setHSBA(new Vector4(hsba.x, hsba.y, hsba.z, alpha));
                            baseObject.rendererHolder.updateShader();
                        }
                    }, tweenAlpha)
            }, tweenAlpha);
        }

        /// <summary>
        /// Tween scale for the entity from startScale => finish, existing inside entity's transform data component,
        /// optionally tweening the renderer alpha along
        /// </summary>
        /// <param name="entity"></param>
        public static ITweener BuildLiveEntityAlphaScaleSequence(Entity entity, float startValue, float finishValue, bool tweenAlphaLocal, bool tweenAlpha)
        {
            if (entity == null || !entity.isAlive())
            {
                return FloatTween.Empty();
            }

            var transformDataComponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            if (transformDataComponent == null)
            {
                return FloatTween.Empty();
            }

            var scaleX0 = transformDataComponent.GetScaleX();
            var scaleY0 = transformDataComponent.GetScaleY();
            var baseObject = transformDataComponent.GetBaseObject();
            // Alpha follows the scale only when tweenAlphaLocal is true and a renderer holder
            // existed at build time.
            var updateAlpha = tweenAlphaLocal && baseObject.rendererHolder != null;

            // Step one runs 0.5 from startValue to 5% past finishValue, and step two settles back
            // to finishValue in 0.1. With start 0 and finish 1 that is 0 → 1.05 → 1.
            var tween = new TweenGroup(new ITweener[]
            {
                new FloatTween(0.5f, startValue, finishValue * 1.05f, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                {
                    // This guard returns before the scale is set, so scale is not updated either
                    // when the renderer holder is missing or the object is dead.
                    if (baseObject == null || baseObject.rendererHolder == null || !baseObject.isAlive())
                    { return; }

                    transformDataComponent.SetScaleX(scaleX0 * (float)_action);
                    transformDataComponent.SetScaleY(scaleY0 * (float)_action);

                    // The equality check avoids dividing by zero below when start and finish are
                    // the same.
                    if (updateAlpha && !NIMathUtils.equal(finishValue, startValue))
                    {
                        // Alpha is the normalised progress from start to finish. With start 0 and
                        // finish 1 it reaches 1.05 at the overshoot peak and ends at 1 in the
                        // second step.
                        float alpha = ((float)_action - startValue) / (finishValue - startValue);
                        baseObject.rendererHolder.setAlpha(alpha);
                        baseObject.rendererHolder.updateShader();
                    }
                } , tweenAlpha),

                new FloatTween(0.1f, finishValue * 1.05f, finishValue, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                {
                    if (baseObject == null || baseObject.rendererHolder == null || !baseObject.isAlive())
                    { return; }

                    transformDataComponent.SetScaleX(scaleX0 * (float)_action);
                    transformDataComponent.SetScaleY(scaleY0 * (float)_action);

                    if (updateAlpha && !NIMathUtils.equal(finishValue, startValue))
                    {
                        float alpha = ((float)_action - startValue) / (finishValue - startValue);
                        baseObject.rendererHolder.setAlpha(alpha);
                        baseObject.rendererHolder.updateShader();
                    }
                }, tweenAlpha),
            }, tweenAlpha);

            return tween;
        }

        /// <summary>
        /// Relative tween position from entity original position to +1 Y
        /// </summary>
        /// <param name="entity"></param>
        public static FloatTween BuildEntityTopHopTween(Entity entity)
        {
            // There is no validity or null check here. Entity validity is only checked later
            // inside BuildEntityPathTween, after this component lookup has already run.
            var position = entity.GetComponent<ObjectTransform>(ObjectTransform.index).GetPosition3D();
            var positionForAfterTween = new Vector3(position.x, position.y + 1, position.z);
            // The Vector3 positions convert to BuildEntityPathTween's Vector2 parameters, dropping
            // z. The move is a straight path 1 unit up in y over 0.8 with the Standard exponential
            // ease.
            return BuildEntityPathTween(entity, position, positionForAfterTween, true, 0.8f, new InterpolateFunction(EaseExponential.Standard));
        }

        /// <summary>
        /// Relative tween position from transform original position to +1 Y
        /// </summary>
        /// <param name="transform"></param>
        public static FloatTween BuildTransformTopHopTween(Transform transform)
        {
            // This uses world position, so the rise is 1 world unit in y regardless of parent
            // scaling.
            var position = transform.position;
            var positionForAfterTween = new Vector3(position.x, position.y + 1, position.z);
            // This delegates to the straight-line move, not the arcing hop, with tweenAlpha true
            // and length 0.8.
            return BuildTransformMoveTween(transform, positionForAfterTween, true, 0.8f);
        }

        /// <summary>
        /// Tween transform data position of the specified entity from start to destination.
        /// </summary>
        /// <param name="entity"></param>
        public static FloatTween BuildEntityPathTween(Entity entity, Vector2 start, Vector2 destination, bool tweenAlpha = false, float gravity = 0.5f, InterpolateFunction ease = null)
        {
            if (ease == null)
            {
                ease = new InterpolateFunction(EaseFunctions.QuadOut);
            }

            if (entity == null || !entity.isAlive())
            {
                return FloatTween.Empty();
            }

            var transformDataComponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            if (transformDataComponent == null)
            {
                return FloatTween.Empty();
            }

            // The path is start + t × delta for the eased value t. With start (0, 0), destination
            // (4, 2) and t = 0.5 the entity is at (2, 1).
            var delta = destination - start;

            return new FloatTween(gravity, 0f, 1f, ease, _action =>
            {
                // The cast from Vector2 to Vector3 fills z with 0 on every update.
                transformDataComponent.SetPosition((Vector3)(start + ((float)_action * delta)));
            }, tweenAlpha);
        }

        /// <summary>
        /// Looping pulse scale for the entity's transform data
        /// </summary>
        /// <param name="entity"></param>
        public static ITweener BuildLiveEntityPulseSequence(Entity entity, bool tweenAlpha)
        {
            if (entity == null || !entity.isAlive())
            {
                return FloatTween.Empty();
            }

            var transformDataComponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            if (transformDataComponent == null)
            {
                return FloatTween.Empty();
            }

            var scaleX0 = transformDataComponent.GetScaleX();
            var scaleY0 = transformDataComponent.GetScaleY();

            // Two 0.5 steps take scale 1 → 1.2 → 1 times the captured scale. Play(true) is called
            // on the group before it is returned, so the caller receives a group that has already
            // been told to play.
            var tween = new TweenGroup(new ITweener[]
            {
                new FloatTween(0.5f, 1f, 1.2f, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                {
                    transformDataComponent.SetScaleX(scaleX0 * (float)_action);
                    transformDataComponent.SetScaleY(scaleY0 * (float)_action);
                }, tweenAlpha),
                new FloatTween(0.5f, 1.2f, 1f, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                {
                    transformDataComponent.SetScaleX(scaleX0 * (float)_action);
                    transformDataComponent.SetScaleY(scaleY0 * (float)_action);
                }, tweenAlpha),
            }, tweenAlpha).Play(true);

            return tween;
        }

        /// <summary>
        /// Looping pulse scale for the entity's transform data between two factors
        /// </summary>
        /// <param name="entity"></param>
        public static ITweener BuildEntityPulseSequence(ForwardingEntity entity, bool tweenAlpha, float factor0 = 1f, float factor1 = 1.2f, float duration = 1f)
        {
            if (!EntityUtils.isEntityValid(entity))
            {
                return FloatTween.Empty();
            }

            var transformDataComponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            if (transformDataComponent == null)
            {
                return FloatTween.Empty();
            }

            var scaleX0 = transformDataComponent.GetScaleX();
            var scaleY0 = transformDataComponent.GetScaleY();
            // Each half gets half the requested length. With the default duration 1 both steps
            // last 0.5.
            float d2 = duration / 2;

            // The up step ends at factor1 and the down step starts there, so the scale returns to
            // factor0 without a jump. Play(true) is invoked here, as in the other pulse builders.
            var tween = new TweenGroup(new ITweener[]
            {
                new FloatTween(d2, factor0, factor1, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                {
                    transformDataComponent.SetScaleX(scaleX0 * (float)_action);
                    transformDataComponent.SetScaleY(scaleY0 * (float)_action);
                }, tweenAlpha),
                new FloatTween(d2, factor1, factor0, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                {
                    transformDataComponent.SetScaleX(scaleX0 * (float)_action);
                    transformDataComponent.SetScaleY(scaleY0 * (float)_action);
                }, tweenAlpha),
            }, tweenAlpha).Play(true);

            return tween;
        }

        /// <summary>
        /// Looping pulse scale for the transform between two factors
        /// </summary>
        /// <param name="transform"></param>
        public static ITweener BuildTransformPulseSequence(Transform transform, bool tweenAlpha, float factor0 = 1f, float factor1 = 1.2f, float duration = 1f)
        {
            if (transform == null)
            {
                return FloatTween.Empty();
            }

            // The captured local scale keeps its z. Only x and y are multiplied by the factor.
            var scale0 = transform.localScale;
            float d2 = duration / 2;

            var tween = new TweenGroup(new ITweener[]
            {
                new FloatTween(d2, factor0, factor1, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                {
                    if (transform != null)
                    {
                        transform.localScale = new Vector3(scale0.x * (float)_action, scale0.y * (float)_action, scale0.z);
                    }
                }, tweenAlpha),
                new FloatTween(d2, factor1, factor0, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                {
                    if (transform != null)
                    {
                        transform.localScale = new Vector3(scale0.x * (float)_action, scale0.y * (float)_action, scale0.z);
                    }
                }, tweenAlpha),
            }, tweenAlpha).Play(true);

            return tween;
        }

        /// <summary>
        /// Quick 1 => 1.4 => 1 scale for the entity's transform data
        /// </summary>
        /// <param name="entity"></param>
        public static ITweener BuildLiveEntityTwoStepSequence(Entity entity, bool tweenAlpha)
        {
            if (entity == null || !entity.isAlive())
            {
                return FloatTween.Empty();
            }

            var tdc = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            if (tdc == null)
            {
                return FloatTween.Empty();
            }

            var scaleX0 = tdc.GetScaleX();
            var scaleY0 = tdc.GetScaleY();

            // Two 0.1 steps take the captured scale up by 40% and back, and the group is returned
            // without being played.
            return new TweenGroup(new ITweener[]
            {
                new FloatTween(0.1f, 1f, 1.4f, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                {
                    tdc.SetScaleX(scaleX0 * (float)_action);
                    tdc.SetScaleY(scaleY0 * (float)_action);
                }, tweenAlpha),
                new FloatTween(0.1f, 1.4f, 1f, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                {
                    tdc.SetScaleX(scaleX0 * (float)_action);
                    tdc.SetScaleY(scaleY0 * (float)_action);
                }, tweenAlpha),
            }, tweenAlpha);
        }

        /// <summary>
        /// Shrink, grow and restore scale of the entity; large objects get smaller factors based on their bounds
        /// </summary>
        /// <param name="entity"></param>
        public static ITweener BuildLiveEntityBoundsSequence(Entity entity, bool tweenAlpha)
        {
            if (entity == null || !entity.isAlive())
            {
                return FloatTween.Empty();
            }

            var tdc = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            if (tdc == null)
            {
                return FloatTween.Empty();
            }

            var scaleX0 = tdc.GetScaleX();
            var scaleY0 = tdc.GetScaleY();

            // These defaults apply when both bounds extents are at most 1, including empty bounds
            // of size 0, which avoids dividing by zero.
            float shrinkFactor = 0.8f;
            float growFactor = 1.1f;
            // The base object's bounds are computed once at build time. Later size changes do not
            // affect the factors.
            Bounds bounds = tdc.GetBaseObject().calculateMaxAABB();
            float width = bounds.max.x - bounds.min.x;
            float height = bounds.max.y - bounds.min.y;
            // The larger extent decides the factors. When width equals height, height is used.
            if (width > height)
            {
                if (width > 1f)
                {
                    // The change is a fixed absolute size: shrink by 0.2 and grow by 0.1 units. A
                    // width of 2 gives shrink 1.8 / 2 = 0.9 and grow 2.1 / 2 = 1.05, gentler than
                    // the 0.8 / 1.1 defaults.
                    shrinkFactor = (width - 0.2f) / width;
                    growFactor = (width + 0.1f) / width;
                }
            }
            else if (height > 1f)
            {
                // This is the same formula on height. A height of 4 gives shrink 3.8 / 4 = 0.95
                // and grow 4.1 / 4 = 1.025.
                shrinkFactor = (height - 0.2f) / height;
                growFactor = (height + 0.1f) / height;
            }

            // Three steps of 0.1, 0.2 and 0.1 chain end to start: 1 → shrink → grow → 1, all as
            // factors of the captured scale.
            return new TweenGroup(new ITweener[]
            {
                new FloatTween(0.1f, 1f, shrinkFactor, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                {
                    tdc.SetScaleX(scaleX0 * (float)_action);
                    tdc.SetScaleY(scaleY0 * (float)_action);
                }, tweenAlpha),
                new FloatTween(0.2f, shrinkFactor, growFactor, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                {
                    tdc.SetScaleX(scaleX0 * (float)_action);
                    tdc.SetScaleY(scaleY0 * (float)_action);
                }, tweenAlpha),
                new FloatTween(0.1f, growFactor, 1f, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                {
                    tdc.SetScaleX(scaleX0 * (float)_action);
                    tdc.SetScaleY(scaleY0 * (float)_action);
                }, tweenAlpha),
            }, tweenAlpha);
        }

        /// <summary>
        /// Looping pulse of effect alpha on base object
        /// </summary>
        /// <param name="baseObject"></param>
        /// <returns></returns>
        public static ITweener BuildEffectPulseSequence(BaseObject baseObject, bool tweenAlpha)
        {
            // The effect's third HSBA component rises 0 → 0.4 and falls back over two 0.5 steps.
            // The group is played before being returned.
            var tween = new TweenGroup(new ITweener[]
            {
                new FloatTween(0.5f, 0f, 0.4f, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                    {
                        if (baseObject == null || baseObject.rendererHolder == null || !baseObject.isAlive())
                        { return; }

                        // The eased value replaces only z of the current effect HSBA, which is
                        // re-read each frame.
                        var alpha = (float)_action;
                        var effectHSBA = baseObject.rendererHolder.getEffectHSBA();
                        baseObject.rendererHolder.setEffectHSBA(new Vector4(effectHSBA.x, effectHSBA.y, alpha, effectHSBA.w));
                        baseObject.rendererHolder.updateShader();
                    }
                    , tweenAlpha),
                new FloatTween(0.5f, 0.4f, 0f, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                    {
                        if (baseObject == null || baseObject.rendererHolder == null || !baseObject.isAlive())
                        { return; }

                        var alpha = (float)_action;
                        var effectHSBA = baseObject.rendererHolder.getEffectHSBA();
                        baseObject.rendererHolder.setEffectHSBA(new Vector4(effectHSBA.x, effectHSBA.y, alpha, effectHSBA.w));
                        baseObject.rendererHolder.updateShader();
                    }, tweenAlpha),
            }, tweenAlpha).Play(true);

            return tween;
        }

        /// <summary>
        /// Looping red flash of the effect RGBT on base object's renderer holder
        /// </summary>
        /// <param name="baseObject"></param>
        /// <returns></returns>
        public static ITweener BuildRgbtFlashSequence(BaseObject baseObject, bool tweenAlpha)
        {
            // The effect RGBT's fourth component rises 0 → 0.4 and falls back to 0 over two 0.5
            // steps, and the group is played before return.
            var tween = new TweenGroup(new ITweener[]
            {
                new FloatTween(0.5f, 0f, 0.4f, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                    {
                        if (baseObject == null || baseObject.rendererHolder == null || !baseObject.isAlive())
                        { return; }

                        var alpha = (float)_action;
                        var effectRGBT = baseObject.rendererHolder.getEffectRGBT();
                        // The colour part is fixed at (1, 0, 0) on every update, replacing any
                        // effect RGBT set elsewhere. Only the fourth component is animated.
                        baseObject.rendererHolder.setEffectRGBT(new Vector4(1, 0, 0, alpha));
                        baseObject.rendererHolder.updateShader();
                    }
                    , tweenAlpha),
                new FloatTween(0.5f, 0.4f, 0f, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                    {
                        if (baseObject == null || baseObject.rendererHolder == null || !baseObject.isAlive())
                        { return; }

                        var alpha = (float)_action;
                        var effectRGBT = baseObject.rendererHolder.getEffectRGBT();
                        baseObject.rendererHolder.setEffectRGBT(new Vector4(1, 0, 0, alpha));
                        baseObject.rendererHolder.updateShader();
                    }, tweenAlpha),
            }, tweenAlpha).Play(true);

            return tween;
        }

        /// <summary>
        /// Bounceness for scale
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="tweenAlpha"></param>
        public static ITweener BuildLiveEntityBounceSequence(Entity entity, bool tweenAlpha)
        {
            if (entity == null || !entity.isAlive())
            {
                return FloatTween.Empty();
            }

            var transformDataComponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            if (transformDataComponent == null)
            {
                return FloatTween.Empty();
            }

            var scaleX0 = transformDataComponent.GetScaleX();
            var scaleY0 = transformDataComponent.GetScaleY();
            // The extremes are precomputed from the scale at build time. With scale 1 and delta
            // 0.1 they are 0.9 and 1.1.
            var downScaleX = scaleX0 - TweenFactory.bounceDelta;
            var downScaleY = scaleY0 - TweenFactory.bounceDelta;
            var upScaleX = scaleX0 + TweenFactory.bounceDelta;
            var upScaleY = scaleY0 + TweenFactory.bounceDelta;

            // Each phase runs its own 0 → 1 value and is mapped onto the precomputed extremes, so
            // each phase starts where the previous one ended. The group is played before being
            // returned.
            var tween = new TweenGroup(new ITweener[]
            {
                // From normal scaleX0, scaleY0: widen and flatten.
                new FloatTween(bounceDuration * 0.25f, 0f, 1f, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                {
                    if (transformDataComponent != null)
                    {
                        // Phase one with scale 1: x goes 1 → 1.1 while y goes 1 → 0.9.
                        transformDataComponent.SetScaleX(scaleX0 + TweenFactory.bounceDelta * (float)_action);
                        transformDataComponent.SetScaleY(scaleY0 - TweenFactory.bounceDelta * (float)_action);
                    }
                }, tweenAlpha),

                // From wide and flat to narrow and tall.
                new FloatTween(bounceDuration * 0.5f, 0f, 1f, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                {
                    if (transformDataComponent != null)
                    {
                        // Phase two sweeps twice the delta. With scale 1, x goes 1.1 → 0.9 and y
                        // goes 0.9 → 1.1.
                        transformDataComponent.SetScaleX(upScaleX - 2 * TweenFactory.bounceDelta * (float)_action);
                        transformDataComponent.SetScaleY(downScaleY + 2 * TweenFactory.bounceDelta * (float)_action);
                    }
                }, tweenAlpha),

                // Back to normal scaleX0, scaleY0.
                new FloatTween(bounceDuration * 0.25f, 0f, 1f, new InterpolateFunction(EaseFunctions.QuadOut), _action =>
                {
                    if (transformDataComponent != null)
                    {
                        // Phase three returns both axes to the captured scale: x goes 0.9 → 1 and
                        // y goes 1.1 → 1.
                        transformDataComponent.SetScaleX(downScaleX + TweenFactory.bounceDelta * (float)_action);
                        transformDataComponent.SetScaleY(upScaleY - TweenFactory.bounceDelta * (float)_action);
                    }
                }, tweenAlpha),
            }, tweenAlpha).Play(true);

            return tween;
        }
    }
}
