/*
 * Completes immediately and ignores all JSON settings, including conditions, so it can stand in
 * where an action is required.
 */
using Audio;
using EditorEvents;
using ni.game.logic.features;
using ni.serialization;

namespace ni
{
	namespace game
	{
		namespace logic
		{
			namespace actions
			{
				public class NoAction : ActionBase
				{
					public override ActionBase createInstance()
					{
						return new NoAction();
					}

					public override void loadFromJson(JsonSerializer actionJson)
					{

					}

					public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
					{
						complete();
					}
				}
			}
		}
	}
}
