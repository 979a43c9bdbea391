using ni.serialization;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.game.based
{
    /// <summary>
    ///     A picture: a sprite from the resources (its path is part of the object's description) drawn by a
    ///     sprite renderer. A sprite not kept in the cache is unloaded when the object lets go of it.
    /// </summary>
    public class SpriteObject : BaseObject
    {
        public Str myPath = Str.Empty;

        private bool myIsCached = true;

        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);
            if (!Str.isNullOrEmpty(myPath))
            {
                serializer.add("myPath", myPath.String);
            }
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            base._unSerializeImpl(serializer, false);
            myPath = serializer.getStr("myPath", myPath);
            if (!Str.isNullOrEmpty(myPath))
            {
                setSprite(myPath);
            }
            if (callOnCreate)
            {
                onCreated();
            }
        }

        /// <summary>Shows the sprite of the resource path; one not cached is unloaded when it is replaced or the object goes.</summary>
        public void setSprite(Str path, bool isCached = true)
        {
            releaseSprite();
            myPath = path;
            myIsCached = isCached;
            ComponentUtils.getOrCreateComponent<SpriteRenderer>(this).sprite = GameContext.resourceManager.GetResource<Sprite>(path)?.GetObject();
        }

        /// <summary>The size of the sprite in world units, unscaled.</summary>
        public Vector3 getSize()
        {
            Sprite sprite = ComponentUtils.getOrCreateComponent<SpriteRenderer>(this).sprite;
            return sprite == null ? Vector3.zero : new Vector3(sprite.rect.width, sprite.rect.height, 0f) / sprite.pixelsPerUnit;
        }

        /// <summary>Gives the object's box collider the size (width by height).</summary>
        public void setColliderSize(float width, float height)
        {
            BoxCollider box = getCollider() as BoxCollider;
            if (box != null)
            {
                box.size = new Vector3(width, height, box.size.z);
            }
        }

        protected override void onDestroyEvent()
        {
            releaseSprite();
            base.onDestroyEvent();
        }

        private void releaseSprite()
        {
            if (!myIsCached && !Str.isNullOrEmpty(myPath))
            {
                GameContext.resourceManager.UnloadSprite(myPath);
            }
        }
    }
}
