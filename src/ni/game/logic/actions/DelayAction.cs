/*
 * Delays completion by a fixed or randomized time, so the actions after it in the chain run later.
 */
using Audio;
using EditorEvents;
using ni.game.logic.features;
using ni.serialization;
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
				public class DelayAction : ActionBase
				{
					private int myTime;
					private int myDeltaTime;

					public DelayAction(int time = 0)
					{
						myTime = time;
					}

					public override ActionBase createInstance()
					{
						return new DelayAction();
					}

					public override void loadFromJson(JsonSerializer actionJson)
					{
						base.loadFromJson(actionJson);

						// A time starting with "$" names a logic variable, read once at load; e.g.
						// "$wait" reads the variable wait.
						string myTimeStr = actionJson.getString("time", "");
						if (myTimeStr.StartsWith("$"))
						{
							myTime = GameContext.logicManager.getVariableValueAsInt(Str.create(myTimeStr.Substring(1)));
						}
						else
						{
							myTime = actionJson.getInt("time", 0);
						}
						
						myDeltaTime = actionJson.getInt("deltaTime", 0);
					}

					public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
					{
						base.process(feature, entity, complete);

						if (checkAllConditions(entity))
						{
							// With deltaTime set, the delay is drawn between time minus and time
							// plus delta; e.g. 1000 and 200 give 800 to 1200.
							if (myDeltaTime != 0)
							{
								GameContext.gameplayProcessor.ScheduleRandom(myTime - myDeltaTime, myTime + myDeltaTime,
								                                                 () => complete(), "delayAction");
							}
							else
							{
								GameContext.gameplayProcessor.Schedule(myTime, () => complete(), "delayAction", false, 0);
							}
						}
						else
						{
							// If conditions fail, the action completes at once without waiting.
							complete();
						}
					}
				}
			}
		}
	}
}
