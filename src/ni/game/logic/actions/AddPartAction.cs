/*
 * Attaches mesh animator parts to the target entity's mesh. When the level string named by
 * "levelString" resolves to text, each ';'-separated resource name becomes a part. Otherwise a
 * single part named by "partName" is created and positioned from a dot plus offsets, and it can be
 * removed when the feature unbinds. No validity check is made on the entity, and complete is
 * called after either branch.
 */
using Audio;
using Editor;
using EditorEvents;
using ni.animation;
using ni.animation.mesh;
using ni.game.based;
using ni.game.logic.features;
using ni.game.spots;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.game.logic.actions
{
    public class AddPartAction : ActionBase
    {
        private Str myLevelString;
        private Str myPartName;
        private Str mySequence;
        private Str myDot;
        private float myXOffset;
        private float myYOffset;
        private float myZOffset;
        private bool ignoreFlipForDotPosition;
        /// <summary>
        /// Defaults to true in loadFromJson; when set, the single-part branch registers cleanup on
        /// feature unbind.
        /// </summary>
        private bool isDestroyed;

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);

            myLevelString = json.getStr("levelString");
            myPartName = json.getStr("partName");
            mySequence = json.getStr("sequence");
            myDot = json.getStr("dot");
            myXOffset = json.getFloat("xOffset", 0);
            myYOffset = json.getFloat("yOffset", 0);
            myZOffset = json.getFloat("zOffset", 0);
            ignoreFlipForDotPosition = json.getBool("ignoreFlipForDotPosition", false);
            isDestroyed = json.getBool("isDestroyed", true);
        }

        public override ActionBase createInstance()
        {
            return new AddPartAction();
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (checkAllConditions(entity))
            {
                MeshAnimator entityMesh =
                    entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index).Animator();
                EntityBindings bindings = entity.GetComponent<EntityBindings>(EntityBindings.index);
                DotComponent dotComponent = entity.GetComponent<DotComponent>(DotComponent.index);
                // A Str.Empty result falls through to the single named-part branch.
                Str levelString =
                    LevelObject.getLevelObject().getLevelString(myLevelString);
                if (levelString != Str.Empty)
                {
                    // Example: "rock;tree" creates part0 from rock at the dot whose data is dot0
                    // and part1 from tree at dot1, each at the origin when that dot is missing.
                    // These parts get no unbind cleanup.
                    string[] parts = levelString.String.Split(';');
                    for (int i = 0; i < parts.Length; i++)
                    {
                        var addedPart =
                            AnimatorRegistry.createFromResource<MeshAnimator>(Str.create(parts[i]), true, false,
                                null, false);
                        addedPart.setSequence(addedPart.getDefaultSequence(), SequenceSwitchType.Normal);
                        // Matches the part's camera index to the entity mesh before adding it.
                        addedPart.setCameraIndex(entityMesh.getCameraIndex());
                        Dot partDot = dotComponent.LookupDotByData(Str.create("dot" + i));
                        entityMesh.addPart(Str.create("part" + i),
                            addedPart,
                            partDot != null ? partDot.myPosition : Vector3.zero,
                            PartTypeEnum.normal, true);
                    }
                }
                else if (!Str.isNullOrEmpty(myPartName) && entityMesh.getPart(myPartName) == null)
                {
                    // Reached only when no part with this name exists yet, so repeating the action
                    // does not stack duplicates of the same part.
                    MeshAnimator part =
                        AnimatorRegistry.createFromResource<MeshAnimator>(myPartName, true, false, null, false);
                    // An explicit "sequence" wins; otherwise the resource's default sequence
                    // plays.
                    if (!Str.isNullOrEmpty(mySequence))
                    {
                        part.setSequence(mySequence, SequenceSwitchType.Normal);
                    }
                    else
                    {
                        part.setSequence(part.getDefaultSequence(), SequenceSwitchType.Normal);
                    }

                    entityMesh.addPart(myPartName,
                        part,
                        getPartPosition(entity),
                        PartTypeEnum.normal, true);
                    // On unbind the part leaves the mesh at once, but it is destroyed in a
                    // zero-delay gameplay job, and only if it is still alive by then.
                    if (isDestroyed)
                    {
                        bindings.AddUnbind(feature, () =>
                        {
                            entityMesh.removePart(part);
                            GameContext.gameplayProcessor.Schedule(0, () =>
                                {
                                    if (part.isAlive())
                                    {
                                        part.destroy();
                                    }
                                },
                                "destroy part(AddPartAction)", false, 0);
                        });
                    }
                }
            }

            complete();
        }

        /// <summary>
        /// Takes the position of the dot whose data matches myDot, or the origin, mirrors it if
        /// asked, then adds the offsets. Example: dot at (2, 1, 0), negative x scale,
        /// ignoreFlipForDotPosition true and xOffset 0.5 give (-2 + 0.5, 1, 0) = (-1.5, 1, 0).
        /// </summary>
        private Vector3 getPartPosition(ForwardingEntity entity)
        {
            ObjectTransform objectTransform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            DotComponent dotComponent = entity.GetComponent<DotComponent>(DotComponent.index);
            Vector3 position = Vector3.zero;
            Dot dot = dotComponent.LookupDotByData(myDot);
            if (dot != null)
            {
                position = dot.myPosition;
            }
            
            // Mirrors the dot coordinate on each axis whose scale is negative.
            if (ignoreFlipForDotPosition)
            {
                if (objectTransform.GetScaleX() < 0)
                {
                    position.x = -position.x;
                }

                if (objectTransform.GetScaleY() < 0)
                {
                    position.y = -position.y;
                }
            }

            // Offsets are added after mirroring, so they are never flipped.
            position = new Vector3(position.x + myXOffset, position.y + myYOffset, position.z + myZOffset);
            return position;
        }
    }
}
