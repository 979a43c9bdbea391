/*
 * Plays a Spine skeleton inside a scene object. Deserialization loads the atlas text, material,
 * texture and skeleton JSON named after the "atlas" key, builds runtime Spine assets and a
 * SkeletonAnimation that loops its "animation" track, and parents it under this object. Rendering
 * then goes through a SpineRendererHolder installed on the entity. Collision and hit tests use the
 * skeleton's own game object, and each update adds elapsed time only while the bound
 * AnimationComponent allows playback.
 */
using UnityEngine;
using Tweening;
using EditorEvents;
using EditorEvents2;
using App;
using Editor;

namespace ni.animation.mesh
{
    public class SpineAnimator : ni.game.based.BaseObject, ISceneUpdatable
    {
        public SpineAnimator()
        {
            myNeedInternalLayout = false;
        }

        public AnimationComponent DeltaTimeUpdaterComponent
        {
            get
            {
                return myDeltaTimeUpdaterComponent;
            }
        }

        /// <summary>
        /// Runs when the entity is built: it registers this animator on the entity's
        /// SpineAnimatorComponent and binds the AnimationComponent that update() later reads.
        /// </summary>
        protected override void onBaseObjectConstructed(ForwardingEntity thisEntity)
        {
            thisEntity.GetComponent<SpineAnimatorComponent>(GameContext.entityEngine.getComponentKey<SpineAnimatorComponent>()).spineAnimator = this;

            myDeltaTimeUpdaterComponent = thisEntity.GetComponent<AnimationComponent>(GameContext.entityEngine.getComponentKey<AnimationComponent>());
            myDeltaTimeUpdaterComponent.Bind(this, true);
        }

        public override ni.utils.str.Str getAnimatorType()
        {
            return ni.game.logic.SystemStrings.str_spineAnimator;
        }

        public override void unSerialize(ni.serialization.JsonSerializer serializer)
        {
            setName(serializer.getStr("name"));

            // A named object that carries a "class" key is loaded from the registry's stored JSON
            // instead. The recursive call then handles the registry data, and the base pass
            // applies the original serializer with false.
            if (!ni.utils.str.Str.isNullOrEmpty(serializer.getStr("class")) && !ni.utils.str.Str.isNullOrEmpty(myName))
            {
                ni.serialization.JsonSerializer registeredData = AnimatorRegistry.getJson(myName);
                if (registeredData != null)
                {
                    unSerialize(registeredData);
                    base._unSerializeImpl(serializer, false);
                    return;
                }
            }

            myTotalTime = serializer.getFloat("t", 0f);
            // The game object name gets the "SA: " prefix followed by the animator name.
            name = "SA: " + myName;

            ni.utils.str.Str atlasName = serializer.getStr("atlas");
            // Resource names come from the atlas name: with atlas "hero", the text is
            // "hero.atlas", the material "hero_Material", and both the texture and the skeleton
            // JSON are looked up as "hero" under different resource types.
            ResourceHandle<TextAsset> atlasTextResource = GameContext.resourceManager.GetResource<TextAsset>(ni.utils.str.Str.create(atlasName.String + ".atlas"));
            atlasText = atlasTextResource.GetObject();

            ResourceHandle<Material> materialResource = GameContext.resourceManager.GetResource<Material>(ni.utils.str.Str.create(atlasName.String + "_Material"));
            materialPropertySource = materialResource.GetObject();

            ResourceHandle<Texture2D> textureResource = GameContext.resourceManager.GetResource<Texture2D>(atlasName);
            textures = new Texture2D[1];
            textures[0] = textureResource.GetObject();

            ResourceHandle<TextAsset> skeletonJsonResource = GameContext.resourceManager.GetResource<TextAsset>(atlasName);
            skeletonJson = skeletonJsonResource.GetObject();

            Spine.Unity.SpineAtlasAsset atlas = Spine.Unity.SpineAtlasAsset.CreateRuntimeInstance(atlasText, textures, materialPropertySource, true);
            // The 0.01f argument is the skeleton scale applied when the Spine JSON is read.
            Spine.Unity.SkeletonDataAsset skeletonDataAsset = Spine.Unity.SkeletonDataAsset.CreateRuntimeInstance(skeletonJson, atlas, true, 0.01f);
            skeletonDataAsset.GetSkeletonData(false);

            runtimeSkeletonAnimation = Spine.Unity.SkeletonAnimation.NewSkeletonAnimationGameObject(skeletonDataAsset);
            runtimeSkeletonAnimation.Initialize(false);
            runtimeSkeletonAnimation.Skeleton.SetSlotsToSetupPose();
            // Sets track 0 to the animation named "animation" and loops it.
            runtimeSkeletonAnimation.AnimationState.SetAnimation(0, "animation", true);
            runtimeSkeletonAnimation.transform.SetParent(transform);

            // The MeshRenderer is fetched or created on this object and wrapped, and the wrapper
            // replaces the entity's renderer holder.
            rendererHolder = new SpineRendererHolder(ComponentUtils.getOrCreateComponent<MeshRenderer>(this), this);
            getEntity().GetComponent<RendererComponent>(RendererComponent.index).rendererHolder = rendererHolder;
        }

        /// <summary>
        /// Created lazily on the skeleton's game object, so it must not be called before
        /// unSerialize has built runtimeSkeletonAnimation.
        /// </summary>
        public override Collider getCollider()
        {
            if (myCollider == null)
            {
                myCollider = ComponentUtils.getOrCreateComponent<MeshCollider>(runtimeSkeletonAnimation);
            }

            return myCollider;
        }

        public override bool testAlphaForHit(RaycastHit hit)
        {
            return testAlphaForHit(hit, runtimeSkeletonAnimation.transform.GetComponent<Renderer>());
        }

        public override void updateCollider()
        {
            if (getCollider() != null)
            {
                isComposite();
            }
        }

        /// <summary>
        /// Mirrors the collider bounds on Y and flattens Z: world Y from 1 to 3 becomes local Y
        /// from -3 to -1. The unmirrored world bounds are what setMaxAABB stores.
        /// </summary>
        public override Bounds calculateMaxAABB()
        {
            Bounds aabb = getCollider().bounds;
            Bounds local = new Bounds();
            local.min = new Vector3(aabb.min.x, -aabb.max.y, 0f);
            local.max = new Vector3(aabb.max.x, -aabb.min.y, 0f);

            setMaxAABB(aabb);

            return local;
        }

        private float myTotalTime;
        private float myCurrentTime;

        public void updateShader()
        {
        }

        public override void update(float deltaTime, float gameplayDeltaTime)
        {
            if (!DeltaTimeUpdaterComponent.CanPlay())
            {
                return;
            }

            // GetGameplayTime chooses between gameplay-scaled time and raw frame time.
            if (DeltaTimeUpdaterComponent.GetGameplayTime())
            {
                myCurrentTime += gameplayDeltaTime;
            }
            else
            {
                myCurrentTime += deltaTime;
            }
        }

        protected override void onDestroyEvent()
        {
            base.onDestroyEvent();
        }

        private AnimationComponent myDeltaTimeUpdaterComponent;

        private TextAsset skeletonJson;
        private TextAsset atlasText;
        private Texture2D[] textures;
        private Material materialPropertySource;
        private Spine.Unity.SkeletonAnimation runtimeSkeletonAnimation;
    }
}
