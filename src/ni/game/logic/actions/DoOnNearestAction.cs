/*
 * Runs a nested list of actions on whichever candidate entity is closest to the acting entity.
 * Candidates are the named entities when the inherited myObjName is set, and otherwise all
 * entities with myRole.
 */
using System.Collections.Generic;
using Audio;
using Collections;
using Editor;
using EditorEvents;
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
				public class DoOnNearestAction : ActionBase
				{
					public override void loadFromJson(JsonSerializer json)
					{
						base.loadFromJson(json);

						//	Actions
						JsonSerializer.Array actionsArr = json.getArray("actions");

						if (actionsArr != null)
						{
							for (int i = 0; i < actionsArr.size(); i++)
							{
								JsonSerializer action = actionsArr.getItem(i);
								// Each item goes through ActionFabric, so any action type can be
								// nested.
								myActions.add(ActionFabric.loadFromJson(action));
							}
						}

						myRole = json.getStr("role");
					}

					public override ActionBase createInstance()
					{
						return new DoOnNearestAction();
					}

					public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
					{
						base.process(feature, entity, complete);

						if (checkAllConditions(entity))
						{
							// A non-empty myObjName takes priority over myRole.
							List<ForwardingEntity> targets = Str.isNullOrEmpty(myObjName) ? GameContext.gameObjectDescriptorManager.getEntitiesWithRole(myRole) : NameComponent.GetOrCreateNamedEntities(myObjName);

							if (targets == null || targets.Count == 0)
							{
								complete();
								return;
							}

							// complete is passed on to processAllActions, which decides when this
							// action finishes.
							processAllActions(feature, myActions, getNearestTarget(entity, targets), complete);
						}
						else
						{
							complete();
						}
					}

					/// <summary>
					/// Compares squared 2D distances, which rank the same as real distances; ties
					/// keep the earlier target, and if the acting entity is itself a candidate it
					/// wins at distance 0.
					/// </summary>
					private static ForwardingEntity getNearestTarget(ForwardingEntity entity, List<ForwardingEntity> targets)
					{
						int minIndex = 0;
						float minDistance = float.MaxValue;

						Vector2 position = entity.GetComponent<ObjectTransform>(ObjectTransform.index).GetPosition2D();

						for (int i = 0; i < targets.Count; i++)
						{
							Vector2 targetPosition = targets[i].GetComponent<ObjectTransform>(ObjectTransform.index).GetPosition2D();
							float sqrDistance = (position - targetPosition).sqrMagnitude;
							if (sqrDistance < minDistance)
							{
								minDistance = sqrDistance;
								minIndex = i;
							}
						}

						return targets[minIndex];
					}

					private ActionList<ActionBase> myActions = new ActionList<ActionBase>(8);
					private Str myRole;
				}
			}
		}
	}
}
