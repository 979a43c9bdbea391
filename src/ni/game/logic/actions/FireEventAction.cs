/*
 * Maps a configured event name to one of several event types and fires it on the event router from
 * a job scheduled with delay 0, while the action completes at once.
 */
using Audio;
using EditorEvents;
using ni.game.gameresources.events;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.math;
using ni.utils.str;
using Tweening;

namespace ni
{
	namespace game
	{
		namespace logic
		{
			namespace actions
			{
				public class FireEventAction : ActionBase
				{
					private string myEvent;
					private Str myParameter1;
					private string myParameter2;

					public override ActionBase createInstance()
					{
						// Only myEvent is copied; the parameters come from the clone's own
						// loadFromJson.
						return new FireEventAction {myEvent = myEvent};
					}

					public override void loadFromJson(JsonSerializer actionJson)
					{
						base.loadFromJson(actionJson);
						myEvent = actionJson.getString("event", "");
						myParameter1 = actionJson.getStr("parameter1");
						myParameter2 = actionJson.getString("parameter2", "");
					}

					public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
					{
						if (checkAllConditions(entity))
						{
							// Firing goes through the job processor, while complete is called
							// right after scheduling, below.
							GameContext.jobProcessor.Schedule(0, () =>
							{
								// Event names that match no case fire nothing.
								switch (myEvent)
								{
									case "ActionEvent":
									{
										GameContext.eventRouter.fireEvent(new ActionEvent(myParameter1.String));
										break;
									}
									case "BoosterEvent":
									{
										bool result;
										// parameter2 is parsed as a bool; text that does not parse
										// falls back to true.
										if (NIMathUtils.TryParse(myParameter2, out result))
										{
											GameContext.eventRouter.fireEvent(new BoosterEvent(myParameter1, result, true));
										}
										else
										{
											GameContext.eventRouter.fireEvent(new BoosterEvent(myParameter1, true, true));
										}
										break;
									}
									case "BoosterAddEvent":
									{
										int count;
										// A count that does not parse fires nothing and only logs
										// a warning if a logger exists.
										if (NIMathUtils.TryParse(myParameter2, out count))
										{
											GameContext.eventRouter.fireEvent(new BoosterAddEvent(myParameter1, count));
										}
										else
										{
											Logger logger = GameContext.getLogger(null);
											if (logger == null)
												return;
											logger.log("FireEventAction warning: can't parse parameter2 as int, BoosterAddEvent was not fired");
										}
										break;
									}
									case "TriggerCompletedEvent":
									{
										GameContext.eventRouter.fireEvent(new TriggerCompletedEvent(myParameter1.ToString(), null));
										break;
									}
									case "ProducedItemRemovedEvent":
									{
										GameContext.eventRouter.fireEvent(new ProducedItemRemovedEvent(entity));
										break;
									}
								}
							}, "FireEventAction", false, 0);
						}
						complete();
					}

				}
			}
		}
	}
}
