using ni.game.based;
using ni.serialization;

namespace ni.ui
{
    /// <summary>
    ///     A box that holds other objects and draws nothing: its window ({"myWindowWidth", "myWindowHeight"} in its
    ///     data, or set) fits its children, when it has any, each time it is laid out.
    /// </summary>
    public class NIContainer : BaseObject
    {
        public NIContainer()
        {
            NeedRepack = true;
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            base._unSerializeImpl(serializer, false);
            setWindowWidth(serializer.getFloat("myWindowWidth", getWindowWidth()));
            setWindowHeight(serializer.getFloat("myWindowHeight", getWindowHeight()));
            if (callOnCreate)
            {
                onCreated();
            }
        }
    }
}
