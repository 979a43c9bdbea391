/*
 * Adds a box collider to a sprite container and keeps the collider's size in serialized data.
 */
using ni.game.based;
using ni.utils.math;
using ni.serialization;
using Tweening;

namespace ni.ui
{
	public class DEAD_NIContainer : SpriteObject
	{
		public float myColliderWidth = 1;
		public float myColliderHeight = 1;

		protected override void onCreated()
		{
			base.onCreated();

			addCollider(createColliderFabric());

			registerForUpdates();
		}

		protected virtual UnityEngine.Collider createColliderFabric()
		{
			return ComponentUtils.addComponent<UnityEngine.BoxCollider>(this);
		}

		public override void serialize(JsonSerializer serializer)
		{
			base.serialize(serializer);
			// Only sizes other than the default of 1 are written.
			if (!NIMathUtils.equal(myColliderWidth, 1))
			{
				serializer.add("myColliderWidth", myColliderWidth);
			}
			if (!NIMathUtils.equal(myColliderHeight, 1))
			{
				serializer.add("myColliderHeight", myColliderHeight);
			}
		}

		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			base._unSerializeImpl(serializer, false);

			// Reads myWindowWidth first, then falls back to myColliderWidth, and then to 1.
			myColliderWidth = serializer.getFloat("myWindowWidth", serializer.getFloat("myColliderWidth", 1));
			setWindowWidth(myColliderWidth);

			myColliderHeight = serializer.getFloat("myWindowHeight", serializer.getFloat("myColliderHeight", 1));
			setWindowHeight(myColliderHeight);

			// The base call was told not to run onCreated, so it runs here only after both sizes
			// are applied.
			if (callOnCreate)
			{
				onCreated();
			}
		}
		protected override void onApplyModifications()
		{
			setColliderSize(getWindowWidth(), getWindowHeight());
		}

		public void _editor_initialize_NIContainer()
		{
			explicitOnCreated();
		}
	}
}
