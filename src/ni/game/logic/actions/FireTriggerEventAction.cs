/*
 * Fires a TriggerCompletedEvent carrying the configured event and message from a job scheduled
 * with delay 0 when conditions hold, and completes at once either way.
 */
using Audio;
using EditorEvents;
using ni.game.logic.features;
using ni.serialization;
using Tweening;

namespace ni
{
	namespace game
	{
		namespace logic
		{
			namespace actions
			{
				public class FireTriggerEventAction : ActionBase
				{
					private string myEvent;
					private string myMessage;

					public override ActionBase createInstance()
					{
						// The clone carries event and message over, and its own loadFromJson can
						// still overwrite them.
						return new FireTriggerEventAction {myEvent = myEvent, myMessage = myMessage};
					}

					public override void loadFromJson(JsonSerializer actionJson)
					{
						base.loadFromJson(actionJson);
						myEvent = actionJson.getString("event", "");
						myMessage = actionJson.getString("message", "");
					}

					public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
					{
						base.process(feature, entity, complete);

						if (checkAllConditions(entity))
						{
							GameContext.jobProcessor.Schedule(0, () => GameContext.eventRouter.fireEvent(new TriggerCompletedEvent(myEvent, myMessage)),
							                                                "FireTriggerEventAction", false, 0);
						}
						complete();
					}
				}
			}
		}
	}
}
