/*
 * Tweens the entity to a dot, either on itself or on the entity of its current work request, and
 * then runs follow-up actions. process checks validity and conditions, getDestinationPosition
 * resolves the target point and the dot's layer offset, and forceMoveToPosition sets orientation
 * and layer and starts the tween. When the tween ends, actionsAtPlace run on the moving entity
 * with the original complete callback, and actionsAtPlaceOnTarget run on the work target with an
 * empty callback. myDotDeltaLayer is written by getDestinationPosition and read by
 * forceMoveToPosition, so they must run in that order.
 */
using App;
using Audio;
using Collections;
using Editor;
using EditorEvents;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.spots;
using ni.serialization;
using ni.utils;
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
				public class ForceMoveToDot : ActionBase
				{
					private static readonly Str str_forceMoveTween = Str.create("forceMoveTween");
					/// <summary>
					/// Appended to the dot name to form the blackboard key; e.g. dot "door" reads
					/// "doorPosition".
					/// </summary>
					private static readonly Str str_position = Str.create("Position");
					private Str myTargetDot;
					private float myTravelTime;
					private int myDeltaLayer;
					/// <summary>
					/// Per-call state taken from the target dot's z, unlike myDeltaLayer, which
					/// comes from JSON.
					/// </summary>
					private int myDotDeltaLayer;
					private bool mySelfTarget;
					private bool myChangeOrientation;
					private bool myIsLinearMovement;
					private bool myGetPositionFromBlackBoard;
					/// <summary>
					/// Added only to the destination, not to the start point.
					/// </summary>
					private Vector2 myOffset;

					private ActionList<ActionBase> myActions = new ActionList<ActionBase>(8);
					private ActionList<ActionBase> myActionsOnTarget = new ActionList<ActionBase>(8);

					public override ActionBase createInstance()
					{
						return new ForceMoveToDot();
					}

					public override void loadFromJson(JsonSerializer actionJson)
					{
						base.loadFromJson(actionJson);

						myTargetDot = actionJson.getStr("targetDot");
						// travelTime is milliseconds in JSON, default 300, and is stored in
						// seconds: 300 becomes 0.3.
						myTravelTime = actionJson.getInt("travelTime", 300)/1000f;
						mySelfTarget = actionJson.getBool("selfTarget", false);
						myChangeOrientation = actionJson.getBool("changeOrientation", false);
						myIsLinearMovement = actionJson.getBool("linear", false);
						myGetPositionFromBlackBoard = actionJson.getBool("getPositionFromBlackBoard", false);

						myOffset = new Vector2(actionJson.getFloat("xOffset", 0), actionJson.getFloat("yOffset", 0));
						myDeltaLayer = actionJson.getInt("deltaLayer", 0);

						//	Actions that will be invoked at the end of the forceMove
						JsonSerializer.Array actionsArr = actionJson.getArray("actionsAtPlace");

						if (actionsArr != null)
						{
							for (int i = 0; i < actionsArr.size(); i++)
							{
								JsonSerializer action = actionsArr.getItem(i);
								myActions.add(ActionFabric.loadFromJson(action));
							}
						}

						//	Actions that will be invoked on myWorkRequest.myEntity at the end of the forceMove
						actionsArr = actionJson.getArray("actionsAtPlaceOnTarget");

						if (actionsArr != null)
						{
							for (int i = 0; i < actionsArr.size(); i++)
							{
								JsonSerializer action = actionsArr.getItem(i);
								myActionsOnTarget.add(ActionFabric.loadFromJson(action));
							}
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
							Vector2 entityPos = entity.GetComponent<ObjectTransform>(ObjectTransform.index).GetPosition2D();
							Vector2 destinationPosition = getDestinationPosition(entity);

							forceMoveToPosition(feature, entity, complete, entityPos, destinationPosition);
							// Returns without completing; complete is handed to the tween
							// callback's action list.
							return;
						}

						complete();
					}

					private Vector2 getDestinationPosition(ForwardingEntity entity)
					{
						ForwardingEntity destinationEntity = null;
						// Reset on each call so the z of a previous move's dot does not carry into
						// this one.
						myDotDeltaLayer = 0;

						if (mySelfTarget)
						{
							destinationEntity = entity;
						}
						else
						{
							WorkerState myWorkComponent = entity.GetComponent<WorkerState>(WorkerState.index);
							if (myWorkComponent != null)
							{
								AddEntityToQueueEvent addEntityToQueueEvent = myWorkComponent.myWorkRequest;
								if (addEntityToQueueEvent != null)
								{
									destinationEntity = addEntityToQueueEvent.myEntity;
								}
							}
						}

						// With no target entity the destination is the origin (0, 0).
						if (destinationEntity == null)
						{
							return Vector2.zero;
						}

						if (myGetPositionFromBlackBoard)
						{
							BlackboardComponent blackboard = destinationEntity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
							Str positionLabel = Str.create(myTargetDot.String + str_position.String);

							// A missing key also yields zero; a stored value is cast to Vector2.
							if (blackboard.myBlackboard.containsKey(positionLabel))
							{
								return (Vector2)blackboard.myBlackboard.get(positionLabel);
							}
							else
							{
								return Vector2.zero;
							}
						}
						else
						{
							Dot dot = DotComponent.FindDotOnEntity((Entity)destinationEntity, myTargetDot);

							if (dot != null)
							{
								// The dot's z is used as a layer offset, as in CreateObjectAction.
								myDotDeltaLayer = (int)dot.myPosition.z;
							}

							return DotComponent.GetDotPosition((Entity)destinationEntity, myTargetDot);
						}
					}

					public void forceMoveToPosition(FeatureBase feature, ForwardingEntity entity, ActionCallback complete, Vector2 entityPos, Vector2 destinationPosition)
					{
						if (myChangeOrientation)
						{
							entity.GetComponent<OrientationComponent>(OrientationComponent.index).SetOrientationFromDirection(destinationPosition, entityPos);
						}

						ObjectTransform tdc = entity.GetComponent<ObjectTransform>(ObjectTransform.index);

						// Example: layer 5, deltaLayer 1 and dot z 2 give layer 8.
						tdc.SetLayer(tdc.GetLayer() + myDeltaLayer + myDotDeltaLayer);

						ITweener forceMoveTween;

						// Linear easing, or the builder's default easing when null is passed.
						if (myIsLinearMovement)
						{
							forceMoveTween = TweenFactory.BuildEntityPathTween((Entity)entity, entityPos, destinationPosition + myOffset, true, myTravelTime, EaseFunctions2.Linear);
						}
						else
						{
							forceMoveTween = TweenFactory.BuildEntityPathTween((Entity)entity, entityPos, destinationPosition + myOffset, true, myTravelTime, null);
						}

						if (forceMoveTween != null)
						{
							forceMoveTween.SetCallback(() =>
							{
								//	Finished, process my actions
								processAllActions(feature, myActions, entity, complete);

								WorkerState myWorkComponent = entity.GetComponent<WorkerState>(WorkerState.index);

								// The work request is read again at the end, so the target here is
								// the current one, not the one from when the move began.
								if (!ReferenceEquals(myWorkComponent, null) 
														&& !ReferenceEquals(myWorkComponent.myWorkRequest, null)
														&& myWorkComponent.myWorkRequest.myEntity != null)
								{
									processAllActions(feature, myActionsOnTarget, myWorkComponent.myWorkRequest.myEntity, () => { });
								}
							});
							forceMoveTween.Rewind();
							TweenManager.addTween(forceMoveTween);
							entity.GetComponent<TweenController>(TweenController.index).AddTween(str_forceMoveTween, forceMoveTween);
						}
					}
				}
			}
		}
	}
}
