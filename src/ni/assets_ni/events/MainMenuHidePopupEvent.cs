using ni.events;

namespace ni.assets_ni.events
{
    /// <summary>Asks the main menu to hide its popup: a window opened over it takes the player's attention.</summary>
    public class MainMenuHidePopupEvent : AbstractEvent
    {
    }
}
