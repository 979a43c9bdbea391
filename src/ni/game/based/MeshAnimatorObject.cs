using Audio;
using ni.animation;
using ni.animation.mesh;
using ni.serialization;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.game.based
{
    /// <summary>
    ///     An object of a window or a level that shows an animator object by its resource name
    ///     ({"resName": ...} in its data); the animator is its child.
    /// </summary>
    public class MeshAnimatorObject : BaseObject
    {
        public MeshAnimator myMeshAnimator;
        private Str myResName = Str.Empty;

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            base._unSerializeImpl(serializer, callOnCreate);
            Str resName = serializer.getStr("resName");
            if (!Str.isNullOrEmpty(resName))
            {
                setMesh(resName);
            }
        }

        /// <summary>Shows the animator object of that name in place of the one shown, at its default sequence.</summary>
        public virtual void setMesh(Str resName)
        {
            if (myMeshAnimator != null)
            {
                myMeshAnimator.destroy();
            }
            myResName = resName;
            myMeshAnimator = AnimatorRegistry.createFromResource<MeshAnimator>(resName);
            addChild(myMeshAnimator, Vector3.zero, false);
        }

        /// <summary>Given a hover delegate, the object takes the mouse as a button does: a box around its largest picture.</summary>
        public override void addOnHoverEnterDelegate(ActionCallback callback)
        {
            base.addOnHoverEnterDelegate(callback);
            if (getHoverCollider() == null && myMeshAnimator != null)
            {
                registerHoverBox();
            }
        }

        /// <summary>Registers a hover box around the animator's largest picture.</summary>
        protected void registerHoverBox()
        {
            BoxCollider collider = ComponentUtils.getOrCreateComponent<BoxCollider>(this);
            Bounds bounds = myMeshAnimator.calculateMaxAABB();
            collider.center = bounds.center;
            collider.size = new Vector3(bounds.size.x, bounds.size.y, 0f);
            registerHoverCollider(collider);
        }

        public Str getResName()
        {
            return myResName;
        }

        public void setSequence(int index)
        {
            myMeshAnimator.setSequence(index);
        }

        public void setFrame(int frame)
        {
            myMeshAnimator.setFrame(frame);
        }

        public int getFrame()
        {
            return myMeshAnimator.getCurrentSequenceFrame();
        }

        public override void setAlpha(float value)
        {
            myMeshAnimator.setAlpha(value);
        }

        /// <summary>The size of the largest picture the animator shows, unscaled.</summary>
        public Vector3 getBoundsSize()
        {
            return myMeshAnimator.calculateMaxAABB().size;
        }
    }
}
