/*
 * Pauses or resumes the entity's AnimationComponent, depending on the action name read from JSON.
 */
using Audio;
using Editor;
using EditorEvents;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;

namespace ni
{
	namespace game
	{
		namespace logic
		{
			namespace actions
			{
				public class PauseMeshAnimatorAction : ActionBase
				{
					private bool myIsPause;

					public override ActionBase createInstance()
					{
						return new PauseMeshAnimatorAction();
					}

					public override void loadFromJson(JsonSerializer actionJson)
					{
						base.loadFromJson(actionJson);

						Str action = actionJson.getStr("action");
						// Compared by reference against the shared system string, so only that
						// exact Str instance selects pause; any other value, or none, resumes.
						if (ReferenceEquals(action, SystemStrings.str_pauseMeshAnimator))
						{
							myIsPause = true;
						}
						else
						{
							myIsPause = false;
						}						
					}

					public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
					{
						base.process(feature, entity, complete);
						if (!EntityUtils.isEntityValid(entity))
						{
							complete();
							return;
						}

						if (checkAllConditions(entity))
						{
							AnimationComponent deltaTimeUpdaterComponent = entity.GetComponent<AnimationComponent>(AnimationComponent.index);
							deltaTimeUpdaterComponent.SetPause(myIsPause);
						}

						complete();
					}
				}
			}
		}
	}
}
