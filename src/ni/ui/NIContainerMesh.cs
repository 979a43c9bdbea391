/*
 * A MeshAnimatorObject with a configurable collider size. It registers for updates on creation and
 * registers its hover collider again whenever its mesh changes.
 */
using ni.game.based;
using ni.serialization;
using ni.utils.str;

namespace ni.ui
{
    public class NIContainerMesh : MeshAnimatorObject
    {
        public float myColliderWidth = 1f;
        public float myColliderHeight = 1f;

        protected override void onCreated()
        {
            base.onCreated();
            this.registerForUpdates();
        }

        public override void setMesh(Str resName)
        {
            base.setMesh(resName);
            this.registerHoverCollider(this.getCollider());
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            // Base deserialization runs with callOnCreate set to false, so onCreated runs only
            // once, here, after the sizes are read.
            base._unSerializeImpl(serializer, false);
            // myWindowWidth is used when present, then myColliderWidth, then 1: data with only
            // myColliderWidth set to 2 gives 2.
            this.myColliderWidth = serializer.getFloat("myWindowWidth", serializer.getFloat("myColliderWidth", 1f));
            this.myColliderHeight = serializer.getFloat("myWindowHeight", serializer.getFloat("myColliderHeight", 1f));
            if (!callOnCreate)
                return;
            this.onCreated();
        }

        protected override void onApplyModifications()
        {
        }

        public void _editor_initialize_NIMeshContainer() => this.explicitOnCreated();
    }
}
