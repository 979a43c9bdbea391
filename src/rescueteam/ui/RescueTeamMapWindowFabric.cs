/*
 * Factory for RescueTeamMapWindow objects, passing false and true to its base.
 */
using ni.game.based;

namespace rescueteam.ui
{
    public class RescueTeamMapWindowFabric : BaseObjectFabric<RescueTeamMapWindow>
    {
        public RescueTeamMapWindowFabric() : base(false, true)
        {
        }
    }
}
