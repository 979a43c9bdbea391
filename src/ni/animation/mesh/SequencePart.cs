namespace ni.animation.mesh
{
    /// <summary>
    /// Public fields with no validation; myIndependent defaults to false.
    /// </summary>
    public class SequencePart
    {
        public ni.utils.str.Str mySequenceName;
    public ni.game.based.BaseObject mySequencePart;
    public bool myIndependent;
    }
}
