/*
 * Links an entity to a Spot and saves the spot's integer type under "t", after the base data and a
 * "spot" type marker. The spot must be set before serialize or unSerialize runs.
 */
using App;
using EditorEvents;
using ni.game.based;
using ni.serialization;

namespace Editor
{
    public class SpotComponent : ComponentKey
    {
        #region Variables

        public Spot mySpot;

        public static readonly int index = ComponentMetaRegistry.Register(typeof(SpotComponent)).GetIndex();
        #endregion

        public override void Reset()
        {
            mySpot = null;
        }

        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);
            serializer.add("type", "spot");
            serializer.add("t", mySpot.myType);
        }

        public override void unSerialize(JsonSerializer serializer)
        {
            base.unSerialize(serializer);
            // A missing "t" key gives the spot type 0.
            mySpot.myType = serializer.getInt("t", 0);
        }
    }
}
