/*
 * Configured from JSON, this action runs for an entity whose conditions all hold: it creates a
 * prefab object, places it at one of the entity's named dots and plays its particle system. It can
 * also schedule the object's destruction. The completion callback is invoked whether or not
 * anything was spawned.
 */
using App;
using Audio;
using Editor;
using EditorEvents;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni
{
	namespace game
	{
		namespace logic
		{
			namespace actions
			{
				public class CreateParticleEffectAction : ActionBase
				{
					private string myName;
					private static readonly Str effectDot = Str.create("effect");
					private Str myPrefabPath;
					private Str myDotName;
					private int myLifeTime;

					public override ActionBase createInstance()
					{
						return new CreateParticleEffectAction();
					}

					public override void loadFromJson(JsonSerializer actionJson)
					{
						base.loadFromJson(actionJson);
						myName = actionJson.getString("name", "");
						myPrefabPath = actionJson.getStr("prefabPath", Str.create("Prefabs/buildingFirework"));
						// Missing "dot" falls back to the shared "effect" dot name.
						myDotName = actionJson.getStr("dot", effectDot);
						myLifeTime = actionJson.getInt("lifeTime", 0);
					}

					public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
					{
						base.process(feature, entity, complete);

						if (checkAllConditions(entity))
						{
							Vector3 tempVector = DotComponent.GetDotPosition((Entity)entity, myDotName);
							PrefabObject myEffect = BaseObject.createObject<PrefabObject>(null, true);
							// Only the name "firework" loads, positions and plays the prefab.
							if (myName == "firework")
							{
								myEffect.setFromResource(myPrefabPath);
								GameContext.addObject(myEffect);
								// Only x and y come from the dot, and z is fixed at 510.
								myEffect.transform.localPosition = new Vector3(tempVector.x, tempVector.y, 510);
								ParticleSystem particleSystem = myEffect.getPrefabInstance().GetComponent<ParticleSystem>();
								myEffect.setActive(true);
								particleSystem.Play();
							}

							// A lifeTime of 0, the default, schedules no destruction.
							if (myLifeTime != 0)
							{
								GameContext.jobProcessor.Schedule(myLifeTime, () => myEffect.destroy(), "deletingPrefub", false, 0);
							}
						}

						// Runs even when conditions fail, so callers always continue.
						complete();
					}
				}
			}
		}
	}
}
