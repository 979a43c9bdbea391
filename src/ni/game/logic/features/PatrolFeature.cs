/*
 * Moves an entity back and forth between two spots found from named dots, or from positions saved
 * in the blackboard. bind defers setup to a zero-delay job, and initPatrolFeature maps both points
 * to their nearest spots. On arrival at one spot, a callback computes the path to the other,
 * optionally waits with an idle sequence, and starts the next leg. Each leg refills the path
 * follower with checkpoints, gives the brain a new blackboard running the path-following tree, and
 * stores the arrival callback under actionsAtPlace. A CheckMarkEvent listener idles the entity
 * when a mark is added and, on cancel, sends it back toward the spot of the current leg.
 */
using System;
using System.Collections.Generic;
using App;
using Audio;
using Editor;
using EditorEvents;
using Tweening;
using ni.algo.graph;
using ni.game.based;
using ni.game.spots;
using ni.game.logic.workqueue;
using ni.serialization;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;
using ni.ai.b3;
using ni.animation.mesh;
using ni.events;

namespace ni.game.logic.features
{
	/**
	 * PatrolFeature
	 */
	public class PatrolFeature : FeatureBase
	{
		private bool isSpeedChanged;
		/// <summary>
		/// These initial values are overwritten by loadFromJson, where isIgnoreBlockers defaults to
		/// false instead of true.
		/// </summary>
		private bool isRandomIdle = true;
		private bool isIgnoreBlockers = true;
		private bool getPositionFromBlackBoard;

		private float mySpeed;

		private Str mySequenceRun;

		private string[] myIdleSequences;

		private int[] myIdleCamera;

		private int myWaitTime;

		private Str myDotNameA;
		private Str myDotNameB;
		
		private static readonly Str str_SpotA = Str.create("SpotA");
		private static readonly Str str_SpotB = Str.create("SpotB");
		private static readonly Str str_listenerPatrol = Str.create("listenerPatrol");
		private static readonly Str str_idleJobPatrol = Str.create("idleJobPatrol");

		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			
			// The returned flag, not the speed value, decides whether initPatrolFeature installs a
			// speed provider.
			isSpeedChanged = json._getFloat("speed", out mySpeed, 0f);
			isRandomIdle = json.getBool("randomIdle", true);	
			
			mySequenceRun = json.getStr("sequenceRun");
			// sequenceIdle is a ';'-separated list in which each entry may append '/camera';
			// "relax/2;sit" yields sequences relax and sit with cameras 2 and -1.
			myIdleSequences = json.getString("sequenceIdle", "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

			myIdleCamera = new int[myIdleSequences.Length];
			
			for (int i = 0; i < myIdleSequences.Length; i++)
			{
				string[] idleSequenceCamera = myIdleSequences[i].Split('/');
				myIdleSequences[i] = idleSequenceCamera[0];
				// -1 means no camera index, and any entry without exactly one '/' keeps it;
				// setIdleSequence then leaves orientation alone.
				myIdleCamera[i] = -1;
				
				if (idleSequenceCamera.Length == 2)
				{
					NIMathUtils.TryParse(idleSequenceCamera[1], out myIdleCamera[i]);
				}
			}
			
			myWaitTime = json.getInt("waitTime", 0);
			
			myDotNameA = json.getStr("dotA");
			myDotNameB = json.getStr("dotB");

			isIgnoreBlockers = json.getBool("ignoreBlockers", false);
			getPositionFromBlackBoard = json.getBool("getPositionFromBlackBoard", false);
		}

		public override void bind(ForwardingEntity entity)
		{
			base.bind(entity);

			// Without both dot names the feature binds but never patrols.
			if (Str.isNullOrEmpty(myDotNameA) || Str.isNullOrEmpty(myDotNameB))
			{
				return;
			}

			// Every failure inside this job only logs an error and returns, leaving the entity
			// without a patrol.
			GameContext.gameplayProcessor.Schedule(0, () =>
			{
				Vector3 positionA;
				Vector3 positionB;

				if (getPositionFromBlackBoard)
				{
					BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);

					// Keys are the dot name followed by the position suffix, and both keys must
					// exist for patrol to start.
					Str posNameA = Str.create(myDotNameA.String + SystemStrings.str_position.String);
					Str posNameB = Str.create(myDotNameB.String + SystemStrings.str_position.String);

					if (blackboardComponent.myBlackboard.containsKey(posNameA) && blackboardComponent.myBlackboard.containsKey(posNameB))
					{
						positionA = (Vector3) blackboardComponent.myBlackboard.get(posNameA);
						positionB = (Vector3) blackboardComponent.myBlackboard.get(posNameB);
					}
					else
					{
						GameContext.getLogger(LogLevel.error)?.log("red",
							"patrol feature: no saved positions for dotNames:" + myDotNameA + "; " + myDotNameB);
						return;
					}
				}
				else
				{
					Dot dotA = DotComponent.FindDotOnEntity(entity, myDotNameA);
					Dot dotB = DotComponent.FindDotOnEntity(entity, myDotNameB);

					if (dotA == null || dotB == null)
					{
						GameContext.getLogger(LogLevel.error)?.log("red",
							"PatrolFeature dots  don't exist:" + myDotNameA + "; " + myDotNameB);
						return;
					}

					positionA = DotComponent.ComputeDotWorldPosition(entity, dotA, null, false);
					positionB = DotComponent.ComputeDotWorldPosition(entity, dotB, null, false);
				}

				initPatrolFeature(entity, positionA, positionB);
			}, "starting patrol", false);
		}

		private void initPatrolFeature(ForwardingEntity entity, Vector3 positionA, Vector3 positionB)
		{
			EELevelObject lo = (EELevelObject) LevelObject.getLevelObject();

			SpotNode spotA = SpotManager.findNearestSpot(positionA);
			SpotNode spotB = SpotManager.findNearestSpot(positionB);

			// Patrol needs two distinct spots; if a lookup fails or both points map to the same
			// spot, nothing is set up and nothing is logged.
			if (spotA != null && spotB != null && spotA != spotB)
			{
				ObjectTransform transformDataComponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
				EntityBindings displayObjectDescriptorComponent = entity.GetComponent<EntityBindings>(EntityBindings.index);
				BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
				MeshAnimationComponent meshAnimatorComponent = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
				OrientationComponent orientationComponent = entity.GetComponent<OrientationComponent>(OrientationComponent.index);
				
				// With a configured speed, the movement value drops to 0 whenever the blackboard
				// disables moving or marks the entity as accepted for work.
				if (isSpeedChanged)
				{
					ValueProviderComponent deltaValueComponent = entity.GetComponent<ValueProviderComponent>(ValueProviderComponent.index);
					deltaValueComponent.getValue = () =>
					{
						BlackboardComponent moventBlackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
						if (moventBlackboardComponent != null)
						{
							if (moventBlackboardComponent.myBlackboard.get(SystemStrings.str_disableMoving) != null ||
							    moventBlackboardComponent.myBlackboard.get(SystemStrings.str_acceptedForWork) != null)
							{
								return 0f;
							}
						}

						return mySpeed;
					};
				}
				
				blackboardComponent.myBlackboard.set(str_SpotA, spotA);
				blackboardComponent.myBlackboard.set(str_SpotB, spotB);

				PathFollowerComponent pathFollowerComponent = entity.GetComponent<PathFollowerComponent>(PathFollowerComponent.index);

				ScheduledJob idleJob = null;
				// toA is true while the entity heads for spot A; the CheckMark handler reads it to
				// resume toward the right spot.
				bool toA = true;

				// Both are declared null first so each lambda can capture the other one.
				ActionCallback delegateA = null;
				ActionCallback delegateB = null;

				// Runs on arrival at A: it clears toA, computes the path to B at once, and starts
				// that leg after waitTime with an idle sequence or immediately when waitTime is 0.
				delegateA = () =>
				{
					toA = false;
					List<Node<SpotNode>> path1 = getPathToSpot(lo, spotA, spotB, isIgnoreBlockers);

					if (myWaitTime > 0)
					{
						setIdleSequence(orientationComponent, meshAnimatorComponent);

						idleJob =
							GameContext.gameplayProcessor.Schedule(myWaitTime, () =>
							{
								startPatrol(entity, path1, delegateB);
							}, "idleJobPatrol", false);
						// The wait job is stored so the CheckMark handler and unbind can cancel
						// it.
						blackboardComponent.myBlackboard.set(str_idleJobPatrol, idleJob);
					}
					else
					{
						startPatrol(entity, path1, delegateB);
					}
					
				};

				delegateB = () =>
				{
					toA = true;
					List<Node<SpotNode>> path1 = getPathToSpot(lo, spotB, spotA, isIgnoreBlockers);

					if (myWaitTime > 0)
					{
						setIdleSequence(orientationComponent, meshAnimatorComponent);

						idleJob =
							GameContext.gameplayProcessor.Schedule(myWaitTime, () =>
							{
								startPatrol(entity, path1, delegateA);
							}, "idleJobPatrol", false);
						blackboardComponent.myBlackboard.set(str_idleJobPatrol, idleJob);
					}
					else
					{
						startPatrol(entity, path1, delegateA);
					}
				};

				ni.events.IListenerHolder checkMarkListener =  GameContext.eventRouter.registerListener<CheckMarkEvent>(
					(evt) =>
					{
						if (evt.targetEntity == entity)
						{
							// A mark switches to an idle sequence, and the pending wait job is
							// cancelled only when the entity is not following a path.
							if (evt.isAdded)
							{
								// relax
								setIdleSequence(orientationComponent, meshAnimatorComponent);

								if (!pathFollowerComponent.isFollowing)
								{
									GameContext.gameplayProcessor.Cancel(blackboardComponent.myBlackboard.get(str_idleJobPatrol) as ScheduledJob);
								}
							}

							// If both flags are set, the idle step runs first and movement then
							// restarts from the nearest spot, using the same arrival callback as a
							// normal leg.
							if (evt.isCanceled)
							{
								// go
								setRunSequence(entity);
								
								SpotNode nearestSpot = SpotManager.findNearestSpot(transformDataComponent.GetPosition3D());
								List<Node<SpotNode>> pathToSpot;
								ActionCallback atPlaceDelegate;
								if (toA)
								{
									pathToSpot = getPathToSpot(lo, nearestSpot, spotA, isIgnoreBlockers);
									atPlaceDelegate = delegateA;
								}
								else
								{
									pathToSpot = getPathToSpot(lo, nearestSpot, spotB, isIgnoreBlockers);
									atPlaceDelegate = delegateB;
								}

								startPatrol(entity, pathToSpot, atPlaceDelegate);
							}
						}
					});
				// The listener is removed through this unbind hook on the entity bindings, not in
				// unbind below.
				displayObjectDescriptorComponent.AddUnbind(this, () =>
					{
						if (checkMarkListener != null)
						{
							checkMarkListener.unlisten();
						}
					});
				
				// home
				SpotNode spotN = SpotManager.findNearestSpot(transformDataComponent.GetPosition3D());

				// The first leg runs from the spot nearest the entity's current position to A, so
				// arriving there calls delegateA and starts the loop.
				List<Node<SpotNode>> path = getPathToSpot(lo, spotN, spotA, isIgnoreBlockers);

				startPatrol(entity, path, delegateA);
			}
		}

		private void startPatrol(ForwardingEntity entity, List<Node<SpotNode>> path, ActionCallback voidDelegate)
		{
			sendOnPath(entity, path);
			setRunSequence(entity);

			// actionsAtPlace holds the callback for the end of this leg and is set again on every
			// leg.
			entity
				.GetComponent<BlackboardComponent>(BlackboardComponent.index)
				.myBlackboard
				.set(SystemStrings.str_actionsAtPlace, voidDelegate);
		}

		private void setRunSequence(Entity entity)
		{
			MeshAnimationComponent meshAnimatorComponent = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);

			if (Str.isNullOrEmpty(mySequenceRun))
			{
				// Falls back to the shared run0 sequence when no sequenceRun is configured.
				meshAnimatorComponent.Animator().setSequence(SystemStrings.str_run0, SequenceSwitchType.Normal);
			}
			else
			{
				meshAnimatorComponent.Animator().setSequence(mySequenceRun, SequenceSwitchType.Normal);
			}
		}

		private void setIdleSequence(OrientationComponent orientationComponent, MeshAnimationComponent meshAnimatorComponent, int idleSequenceIndex = 0)
		{
			if (myIdleSequences.Length > 0)
			{
				if (isRandomIdle)
				{
					// With randomIdle, the given index is replaced by a random one; the bound
					// check below still guards the array access.
					idleSequenceIndex = NIMathUtils.randomNormal(0, myIdleSequences.Length);
				}

				if (idleSequenceIndex < myIdleSequences.Length)
				{

					Str relaxSequence = Str.create(myIdleSequences[idleSequenceIndex]);

					if (!Str.isNullOrEmpty(relaxSequence))
					{
						meshAnimatorComponent.Animator().setSequence(relaxSequence, SequenceSwitchType.Normal);
					}

					// A camera index of -1 or a missing orientation component leaves orientation
					// unchanged.
					if (myIdleCamera[idleSequenceIndex] > -1 && orientationComponent != null)
					{
						orientationComponent.SetOrientationFromIndex(myIdleCamera[idleSequenceIndex],
							meshAnimatorComponent.Animator().getCamerasCount());
					}
				}
			}
			else
			{
				// With no idle sequences configured, the shared idle sequence plays and
				// orientation is not touched.
				meshAnimatorComponent.Animator().setSequence(SystemStrings.str_idle, SequenceSwitchType.Normal);
			}
		}

		private static void sendOnPath(ForwardingEntity entity, List<Node<SpotNode>> path)
		{
			PathFollowerComponent pathFollowerComponent = entity.GetComponent<PathFollowerComponent>(PathFollowerComponent.index);
			
			// Reset comes first, then checkpoints are appended in path order.
			pathFollowerComponent.Reset();
			pathFollowerComponent.isFollowing = true;

			for (int i = 0; i < path.Count; i++)
			{
				SpotNode spotNode = path[i].getValue();
				
				Vector2 position = spotNode.Position;
				// Each checkpoint uses the spot's x and y, with the spot's layer as z.
				pathFollowerComponent.myCheckpoints.Add(new Vector3(position.x, position.y, spotNode.myLayer));

				// FinishSpot ends as the last non-terminator spot on the path and is not set here
				// when every spot is a terminator.
				if (!spotNode.isTerminator())
				{
					pathFollowerComponent.FinishSpot = spotNode;
				}
			}

            BrainComponent btreeComponent = entity.GetComponent<BrainComponent>(BrainComponent.index);
            // Each leg creates a fresh brain blackboard and restarts the path-following tree.
            btreeComponent.myBrain = new Blackboard(entity);
            btreeComponent.myBrain.setRootTask(AIEngine.getBTree(SystemStrings.str_pathFollowing));
		}

		private static List<Node<SpotNode>> getPathToSpot(EELevelObject lo, SpotNode startSpot, SpotNode finishSpot, bool isIgnoreBlockers)
		{
			Graph<SpotNode> graph = lo.getSpotGraph();

			// Node states on the level's spot graph are cleared before each search.
			graph.clearNodeStates();
			
			return WaveSearch<SpotNode>.findPath(graph.getNode(startSpot), graph.getNode(finishSpot),
				(spot) => spot.isBlocked() && !isIgnoreBlockers ? 10000 : 1, new List<Node<SpotNode>>());
		}

		public override void unbind(ForwardingEntity entity)
		{
			base.unbind(entity);
			entity.GetComponent<PathFollowerComponent>(PathFollowerComponent.index).Reset();

			BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
			
			blackboardComponent.myBlackboard.remove(SystemStrings.str_actionsAtPlace);

			// Only the pending wait job is cancelled here; the CheckMark listener goes through the
			// unbind hook added in initPatrolFeature.
			if (blackboardComponent.myBlackboard.get(str_idleJobPatrol) != null)
			{
				GameContext.gameplayProcessor.Cancel(blackboardComponent.myBlackboard.get(str_idleJobPatrol) as ScheduledJob);
				blackboardComponent.myBlackboard.remove(str_idleJobPatrol);
			}
		}
	}
}
