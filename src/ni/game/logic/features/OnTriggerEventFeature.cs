/*
 * Runs the feature's actions when a TriggerCompletedEvent carries a trigger name equal to the
 * configured "event" string. The listener is kept in the entity's blackboard, so binding again
 * unhooks the old one first and unbind removes it. By default the listener unhooks itself after
 * the first match.
 */
using Editor;
using EditorEvents;
using Tweening;
using ni.events;
using ni.serialization;
using ni.utils.str;

namespace ni.game.logic.features
{
	public class OnTriggerEventFeature : FeatureBase
	{
		private Str myTriggerEvent;
		private bool myUnlistenAfterTrigger = true;

		private static readonly Str str_OnTriggerEventFeatureData = Str.create("AutoCheckCostFeatureData");

		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);

			myTriggerEvent = json.getStr("event");
			// unlistenAfterTrigger defaults to true, making the trigger fire once unless the JSON
			// sets it to false.
			myUnlistenAfterTrigger = json.getBool("unlistenAfterTrigger", true);
		}

		public override void bind(ForwardingEntity entity)
		{
			base.bind(entity);

			BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);

			IListenerHolder listener = blackboardComponent.myBlackboard.get(str_OnTriggerEventFeatureData) as IListenerHolder;
			if (listener != null)
			{
				listener.unlisten();
			}
			
			blackboardComponent.myBlackboard.set(str_OnTriggerEventFeatureData, GameContext.eventRouter.registerListener<TriggerCompletedEvent>(
				(action) =>
				{
					if (action.TRIGGER_ACTION.Equals(myTriggerEvent.String))
					{
						if (myUnlistenAfterTrigger)
						{
							// Re-read from the blackboard because the local variable captured at
							// bind time held the previous listener, not this one.
							listener = (IListenerHolder)blackboardComponent.myBlackboard.get(str_OnTriggerEventFeatureData);

							if (listener != null)
							{
								listener.unlisten();
							}
						}
						
						// Called with only the entity, so no completion callback is passed.
						doActions(entity);
					}
				}));
		}

		public override void unbind(ForwardingEntity entity)
		{
			base.unbind(entity);

			BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);

			IListenerHolder listener = blackboardComponent.myBlackboard.get(str_OnTriggerEventFeatureData) as IListenerHolder;
			if (listener != null)
			{
				listener.unlisten();
				blackboardComponent.myBlackboard.remove(str_OnTriggerEventFeatureData);
			}
		}
	}
}
