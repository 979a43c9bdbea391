using ni.serialization;
using Tweening;
using UnityEngine;

namespace ni.game.based.ui
{
    /// <summary>
    ///     A button drawn by sprites, one per state (up, hover, down, disabled; the last one stands for
    ///     the states beyond it); the sprite's box takes the mouse.
    /// </summary>
    public class NIButton : NIButtonBase
    {
        private Sprite[] mySprites = new Sprite[0];

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            base._unSerializeImpl(serializer, false);
            string sprites = serializer.getString("sprites", null);
            if (!string.IsNullOrEmpty(sprites))
            {
                setSprites(sprites);
            }
            if (callOnCreate)
            {
                onCreated();
            }
        }

        /// <summary>Takes the state sprites from the resource (a sliced texture or a folder of them).</summary>
        public void setSprites(string resPath)
        {
            mySprites = Resources.LoadAll<Sprite>(resPath);
            BoxCollider collider = ComponentUtils.getOrCreateComponent<BoxCollider>(this);
            collider.size = getSize();
            registerHoverCollider(collider);
            onSetState(getCurrentState());
        }

        public SpriteRenderer getRenderer()
        {
            return ComponentUtils.getOrCreateComponent<SpriteRenderer>(this);
        }

        /// <summary>The size of the up sprite in world units, unscaled.</summary>
        public Vector3 getSize()
        {
            if (mySprites.Length == 0)
            {
                return Vector3.zero;
            }
            Rect rect = mySprites[0].rect;
            return new Vector3(rect.width, rect.height, 0f) / mySprites[0].pixelsPerUnit;
        }

        protected override void onSetState(NIButtonStates state)
        {
            if (mySprites.Length > 0)
            {
                getRenderer().sprite = mySprites[Mathf.Min(getSpriteIndex(state), mySprites.Length - 1)];
            }
        }

        protected virtual int getSpriteIndex(NIButtonStates state)
        {
            return (int)state;
        }
    }
}
