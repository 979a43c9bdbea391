namespace ni.ui.controls
{
    /// <summary>The push button made of an animator object.</summary>
    public class ButtonControl : ButtonBaseControl
    {
    }
}
