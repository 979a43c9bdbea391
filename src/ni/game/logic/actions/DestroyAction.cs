/*
 * Destroys the entity when its conditions hold, passing the optional animation name to the destroy
 * helper.
 */
using Audio;
using EditorEvents;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;

namespace ni
{
	namespace game
	{
		namespace logic
		{
			namespace actions
			{
				public class DestroyAction : ActionBase
				{
					public string myAnimation;

					public override ActionBase createInstance()
					{
						return new DestroyAction();
					}

					public override void loadFromJson(JsonSerializer actionJson)
					{
						base.loadFromJson(actionJson);
						myAnimation = actionJson.getString("animation", null);
					}

					public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
					{
						base.process(feature, entity, complete);
						// An already invalid entity only completes.
						if (!EntityUtils.isEntityValid(entity))
						{
							complete();
							return;
						}

						if (checkAllConditions(entity))
						{
							base.process(feature, entity, complete);
							EntityUtils.destroyGameplayEntity(entity, myAnimation);
						}

						// complete runs right after the destroy call, on every path.
						complete();
					}
				}
			}
		}
	}
}
