/*
 * Buys an object: actions run only when canDoActionsAndSpend succeeds, and a ResourcesRemovedEvent
 * carrying the cost and the entity's world position is fired before base processing;
 * showCostInInfoPopup defaults to true.
 */
using ni.game.based;
using ni.serialization;
using ni.game.logic.workqueue;
using Tweening;
using EditorEvents;
using Editor;
using Audio;

namespace ni.game.logic.features
{
	public class BuyObjectFeature : FeatureBase
	{
		public bool showCostInInfoPopup;
		
		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			showCostInInfoPopup = json.getBool("showCostInInfoPopup", true);
		}

		public override void doActions(ForwardingEntity entity, ActionCallback completed = null)
		{
			if(canDoActionsAndSpend())
			{
				ObjectTransform tdc = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
				GameContext.eventRouter.fireEvent(new ResourcesRemovedEvent(getCost(), tdc.GetBaseObject().transform.position));
				base.doActions(entity, completed);
			}
		}
	}
}
