using ni.events;

namespace ni.game.logic
{
    /// <summary>Fired when the gameplay mode is set: what the extra mode's lock shows and the gameplay coefficients are worked out again.</summary>
    public class ExtraLockResetEvent : AbstractEvent
    {
    }
}
