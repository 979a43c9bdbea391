/*
 * Declares an empty event type that adds nothing to AbstractEvent.
 */
using UnityEngine;
using ni.events;
using ni.core;

namespace rescueteam
{
  public class HouseBuildReadyEvent : AbstractEvent
  {
  }
}
