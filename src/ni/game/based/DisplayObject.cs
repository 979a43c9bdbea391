namespace ni.game.based
{
    /// <summary>
    ///     A plain visible object: a holder of children (a window's layer, a container) that the
    ///     alpha tweens walk through.
    /// </summary>
    public class DisplayObject : BaseObject
    {
    }
}
