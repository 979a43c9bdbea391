/*
 * Event types sent through the event router: a click on an entity, a request to run a feature's
 * action list for an entity, and the binding of a feature to an entity. Each one only stores the
 * values passed to its constructor, for listeners to read.
 */
using ni.game.logic.actions;
using ni.utils.str;
using ni.events;
using App;
using Collections;
using EditorEvents;

namespace ni.game.logic.features
{
	/**
	 * FeatureEvents
	 *
	 * Main gameplay events for application
	 */
	public class EntityClickEvent : AbstractEvent
	{
		public readonly ForwardingEntity myEntity;

		public EntityClickEvent(ForwardingEntity entity)
		{
			myEntity = entity;
		}
	}
	
	public class DoActionsEvent : AbstractEvent
	{
		public FeatureBase feature;
		public ActionList<ActionBase> actions;
		public ForwardingEntity entity;

		public DoActionsEvent(FeatureBase feature, ActionList<ActionBase> actions, ForwardingEntity entity)
		{
			this.feature = feature;
			this.actions = actions;
			this.entity = entity;
		}
	}

	public class BindFeatureEvent : AbstractEvent
	{
		public readonly Entity myEntity;
		public readonly FeatureBase myFeature;

		public BindFeatureEvent(Entity entity, FeatureBase feature)
		{
			myEntity = entity;
			myFeature = feature;
		}
	}
}
