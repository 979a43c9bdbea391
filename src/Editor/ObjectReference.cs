/*
 * Component that links an entity to a BaseObject, with a flag; its index comes from registering
 * the type once in ComponentMetaRegistry.
 */
using App;
using EditorEvents;
using ni.game.based;

namespace Editor
{
	public class ObjectReference : ComponentKey
	{
		public static readonly int index = ComponentMetaRegistry.Register(typeof(ObjectReference)).GetIndex();
		public BaseObject myBaseObject;
		public bool myIsUpdate;

		public override void Reset()
		{
			// Clears both fields so the component can be reused for another entity.
			myBaseObject = null;
			myIsUpdate = false;
		}
	}
}
