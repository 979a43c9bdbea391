using UnityEngine;
using ni.events;
using ni.core;
using ni.utils.events;

namespace rescueteam
{
  public class HouseBuildReadyEvent : AbstractEvent
  {
  }
}
