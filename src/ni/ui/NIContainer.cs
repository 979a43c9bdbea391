using ni.game.based;

namespace ni.ui
{
    /// <summary>
    ///     A box that holds other objects and draws nothing: its window fits its children, when it has any, each
    ///     time it is laid out.
    /// </summary>
    public class NIContainer : BaseObject
    {
        public NIContainer()
        {
            NeedRepack = true;
        }
    }
}
