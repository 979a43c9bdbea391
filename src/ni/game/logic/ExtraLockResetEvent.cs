using ni.events;

namespace ni.game.logic
{
    /// <summary>The game mode played has changed: the extra mode's lock is shown anew and the gameplay coefficients are applied again.</summary>
    public class ExtraLockResetEvent : AbstractEvent
    {
    }
}
