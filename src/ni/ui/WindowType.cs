namespace ni.ui
{
    /// <summary>
    ///     The window layers, from the back of the screen to the front; each type is one layer of the WindowManager.
    /// </summary>
    public enum WindowType
    {
        Main,
        HUD,
        Form,
        Popup,
        System,
        SystemTop,
        SystemTopNoModal,
        Tooltip
    }
}
