/*
 * Makes an entity a worker base and routes workers from bases to target entities over the spot
 * graph. On bind, the role is registered with UnitWorkQueue; a self-based entity also becomes a
 * parked idle worker, and a placeholder base object is created at its position. findPathTo picks a
 * base for a role and calls findPath, which runs WaveSearch and can trim the path at a free
 * interaction dot. isPathPassable and its wrappers judge the result, and showImpassablePath
 * displays it as timed waypoints with pulsing blockers. Static lists shared by every instance hold
 * the jobs, waypoints and tweens of the single displayed path. processWorkRequest then loads a
 * path into a worker, with atPlace as its arrival check.
 */
using System;
using System.Collections.Generic;
using Str = ni.utils.str.Str;
using UnityEngine;
using ni.ai.b3;
using ni.algo.graph;
using ni.utils;
using ni.utils.draw;
using ni.animation.mesh;
using ni.game;
using ni.game.logic.features;
using ni.game.based;
using ni.game.spots;
using ni.game.units;
using ni.game.gameresources.events;
using App;
using Audio;
using Collections;
using EditorEvents;
using Editor;
using Tweening;

namespace ni.game.logic.workqueue
{
	public class WorkerBaseFeature : FeatureBase
	{
		/// <summary>
		/// Blackboard key set to true on a self-based worker during bind.
		/// </summary>
		static readonly Str str_worker_parked = Str.create( "worker.parked" );
		/// <summary>
		/// Job that tears down the displayed path; it is nulled when it runs or when
		/// destroyImpossiblePath cancels it.
		/// </summary>
		static ScheduledJob myShowImpassablePath = null;
		/// <summary>
		/// One pending job per waypoint of the displayed path; cancelling them keeps late waypoints
		/// from appearing after teardown.
		/// </summary>
		static readonly List<ScheduledJob> myCreateImpassablePath = new List<ScheduledJob>();
		/// <summary>
		/// Waypoint entities created by _createWayPoint, destroyed together in
		/// destroyImpossiblePath.
		/// </summary>
		static readonly List<ForwardingEntity> myImpossiblePath = new List<ForwardingEntity>();
		/// <summary>
		/// Pulse tweens started on the blockers of the last impassable path; they are stopped and
		/// destroyed only when the next impassable path is shown.
		/// </summary>
		static readonly List<ITweener> myBlockersTweens = new List<ITweener>();

		/// <summary>
		/// When true, every later waypoint of the current display is tinted red; it starts true
		/// when no worker base was given and is latched by the first blocked waypoint.
		/// </summary>
		static bool bRedFlagForShowImpassablePath = false;

		public string myDot;
		/// <summary>
		/// Entity that paths start from: the bound entity, or for a self-based worker the
		/// placeholder built in bind; null after unbind.
		/// </summary>
		public Entity myWorkerBaseEntity;

		public bool mySelfBased = false;
		public bool myInvisibleAtBase = false;

		/// <summary>
		/// Shared scratch buffers reused by findPath on every call, so its results are not safe to
		/// hold across calls that refill them.
		/// </summary>
		static readonly List<Dot> myDotsResult = new List<Dot>();
		static readonly ActionList<Vector3> myDotsPositionsResult = new ActionList<Vector3>(8);
		static readonly List<Node<SpotNode>> myPathResult = new List<Node<SpotNode>>(100);
		
		/// <summary>
		/// Orders dots by ascending y; equal y compares as 0.
		/// </summary>
		class InteractionDotsYComparer : IComparer<Dot> 
		{  
			public int Compare( Dot a, Dot b ) => (a.myPosition.y < b.myPosition.y) ? -1 : (a.myPosition.y > b.myPosition.y) ? 1 : 0;
		}
		
		/// <summary>
		/// Missing keys fall back to an empty dot name and false flags.
		/// </summary>
		public override void loadFromJson(ni.serialization.JsonSerializer json)
		{
			base.loadFromJson(json);

			myDot = json.getString("dot", "");
			mySelfBased = json.getBool("selfbased", false);
			myInvisibleAtBase = json.getBool("invisibleAtBase", false);
		}


		/// <summary>
		/// The role is registered before anything else. In the self-based branch the entity is
		/// counted as a worker, given the idle tree and marked parked. Its orientation comes from
		/// the animator camera, and its initial camera, position and sequence are stored on the
		/// blackboard before the placeholder base is built.
		/// </summary>
		public override void bind(ForwardingEntity entity)
		{
			base.bind(entity);
			UnitWorkQueue.registerWorkerRole(myRole, this);
			myWorkerBaseEntity = entity;
			if (mySelfBased)
			{
				UnitWorkQueue.incWorker(myRole, entity);
				UnitsManager.insertBrain(entity, AIEngine.getBTree(SystemStrings.str_idle));

				EntityBindings gameObjectDescriptorComponent = entity.GetComponent<EntityBindings>(EntityBindings.index);
				// Runs the create handler registered for the descriptor's role type, if any, with
				// this feature's role.
				GameObjectDescriptorManager.EntityFunction onCreateFunction = GameContext.gameObjectDescriptorManager.getRoleTypeHandler(gameObjectDescriptorComponent.myGameObjectDescriptor.getRoleType());
				if (onCreateFunction != null)
				{
					onCreateFunction(entity, myRole);
				}

				ObjectTransform transformDataComponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
				BlackboardComponent myBlackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
				myBlackboardComponent.myBlackboard.set(str_worker_parked, true);

				transformDataComponent.ApplyTransform();

				OrientationComponent multiMeshAnimatorComponent = entity.GetComponent<OrientationComponent>(OrientationComponent.index);
				MeshAnimationComponent meshAnimatorComponent = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
				multiMeshAnimatorComponent.SetOrientationFromIndex(meshAnimatorComponent.Animator().getCameraIndex(), meshAnimatorComponent.Animator().getCamerasCount());

				UnitWorkQueue.storeInitialCameraAndPosition(myBlackboardComponent, meshAnimatorComponent.Animator().getCameraIndex(),
					transformDataComponent.GetPosition3D(), meshAnimatorComponent.Animator().getCurrentSequenceIndex());

				// The placeholder base copies the worker's x, y and layer right away; z is copied
				// in a zero-delay gameplay job, and that same job fires registerWorkerRole, so
				// listeners see the base with its final z.
				BaseObject ba = BaseObject.createObject<BaseObject>(null, true);
				myWorkerBaseEntity = ba.getEntity();
				myWorkerBaseEntity.WithComponent(GameContext.entityEngine.getComponentKey<PlaceholderComponent>());

				ObjectTransform tdc = myWorkerBaseEntity.GetComponent<ObjectTransform>(ObjectTransform.index);
				tdc.SetBaseObject(ba);
				ba.name = "WORKERBASE: " + myRole?.ToString();
				LevelObject.getLevelObject().GridgroundLayer.addChild(ba, Vector3.zero, false);

				tdc.x = transformDataComponent.x;
				tdc.y = transformDataComponent.y;
				tdc.SetLayer(transformDataComponent.GetLayer());

				GameContext.gameplayProcessor.Schedule(0, ()=>{
					tdc.z = transformDataComponent.z;
					GameContext.eventRouter.fireEvent(new ActionEvent("registerWorkerRole"));
				}, "create worker base", false);
				
			}

			// Fires for every bind, self-based or not, carrying the bound entity rather than the
			// placeholder.
			GameContext.eventRouter.fireEvent(new WorkerBaseFeatureEvent(entity, this));
		}

		/// <summary>
		/// Reverses the role registration made in bind and drops the base reference.
		/// </summary>
		public override void unbind(ForwardingEntity entity)
		{
			base.unbind(entity);
			UnitWorkQueue.unRegisterWorkerRole(myRole, this);

			myWorkerBaseEntity = null;
		}

		/// <summary>
		/// Jobs are cancelled before the waypoint list is walked, so no pending job can add an
		/// entity after the list is cleared. Blocker tweens are left running.
		/// </summary>
		static void destroyImpossiblePath()
		{
			if (myShowImpassablePath != null)
			{
				GameContext.jobProcessor.Cancel(myShowImpassablePath);
				myShowImpassablePath = null;
			}

			if (myCreateImpassablePath.Count > 0)
			{
				for (int i = 0; i < myCreateImpassablePath.Count; i++)
				{
					ScheduledJob job = myCreateImpassablePath[i];
					GameContext.jobProcessor.Cancel(job);
				}
				myCreateImpassablePath.Clear();
			}

			for (int i = 0; i < myImpossiblePath.Count; i++)
			{
				ForwardingEntity impossiblePoint = myImpossiblePath[i];
				if (impossiblePoint.isAlive())
				{
					GameContext.entityEngine.destroyEntity(impossiblePoint);
				}
			}
			myImpossiblePath.Clear();
		}

		/// <summary>
		/// With no role given, it uses the first actor role of the target's ActorWorkFeature and
		/// returns null when there is no feature or no actors. The first registered base for the
		/// role is preferred. Otherwise the descriptor's base roles are tried in order, and the
		/// first one owning any entity is used. Example: base roles [a, b], where a has none and b
		/// has two, give a path from b's first entity, with workerBaseFeature left null.
		/// </summary>
		public static List<Node<SpotNode>> findPathTo(Entity itemToWorkOn, out WorkerBaseFeature workerBaseFeature,
			Str workerRole = null, bool searchPathToDot = true, bool checkPathOnly = false, Str dotName = null)
		{
			workerBaseFeature = null;
			if (workerRole == null)
			{
				ActorWorkFeature actorWorkFeature = EntityUtils.getActorWorkFeature(itemToWorkOn);
				if (actorWorkFeature == null)
				{
					return null;
				}

				if (actorWorkFeature.getTotalActorsCount() == 0)
				{
					return null;
				}

				workerRole = actorWorkFeature.getActorRoles()[0];
			}

			List<Node<SpotNode>> result = null;

			List<WorkerBaseFeature> workerBases = UnitWorkQueue.getWorkerBases(workerRole);
			if (workerBases != null && workerBases.Count > 0)
			{
				workerBaseFeature = workerBases[0];
				result = findPath(workerBaseFeature.myWorkerBaseEntity, itemToWorkOn, dotName, searchPathToDot, checkPathOnly);
			}
			else
			{
				GameObjectDescriptor gd = GameContext.gameObjectDescriptorManager.getDescriptor(workerRole);
				if (gd != null && gd.getBaseRole() != null)
				{
					foreach (Str baseRole in gd.getBaseRole())
					{
						List<ForwardingEntity> workers = GameContext.gameObjectDescriptorManager.getEntitiesWithRole(baseRole);
						if (workers.Count > 0)
						{
							result = findPath(workers[0], itemToWorkOn, dotName, searchPathToDot, checkPathOnly);
							break;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns true only when it actually displays a path. A null path, or a passable one with
		/// a base, just clears the old display. A null workerBaseFeature skips the passability
		/// test, so blockers stay null and nothing pulses, but the path is still shown, in red.
		/// </summary>
		public static bool showImpassablePath(List<Node<SpotNode>> path, WorkerBaseFeature workerBaseFeature)
		{
			List<ForwardingEntity> blockers = null;
			if (path != null)
			{
				if (workerBaseFeature != null && isPathPassable(path, out blockers))
				{
					destroyImpossiblePath();
					return false;
				}
				else
				{
					destroyImpossiblePath();

					for (int i = 0; i < myBlockersTweens.Count; ++i)
					{
						ITweener tweenScale = myBlockersTweens[i];
						tweenScale.Stop(false);
						tweenScale.destroy(false);
					}
					myBlockersTweens.Clear();

					if (blockers != null)
					{
						for (int i = 0; i < blockers.Count; ++i)
						{
							ForwardingEntity blockerEntity = blockers[i];
							// Reuses the pulse tween stored on the blocker when there is one;
							// otherwise it builds one and stores it under the same key.
							ITweener tweenScale = EntityUtils.getTweenFromTweenComponent(blockerEntity, TweenFactory.str_pulseScaleForBlockerEntityEffect);
							if (tweenScale == null)
							{
								tweenScale = TweenFactory.BuildLiveEntityBoundsSequence(blockerEntity, true);
								EntityUtils.addTweenToTweenComponent(blockerEntity, TweenFactory.str_pulseScaleForBlockerEntityEffect, tweenScale, false);
							}
							tweenScale.Rewind();
							TweenManager.addTween(tweenScale);
							myBlockersTweens.Add(tweenScale);
						}
					}

					bRedFlagForShowImpassablePath = workerBaseFeature == null;
					// Copied because the waypoint jobs run later and read nodes by index.
					List<Node<SpotNode>> pathCopy = new List<Node<SpotNode>>(path);
					for (int i = 0; i < pathCopy.Count; i++)
					{
						createWayPoint(pathCopy, i);
					}

					// Auto-teardown 1000 units after display; the job nulls its own handle first
					// so destroyImpossiblePath does not cancel a job that is already running.
					myShowImpassablePath = GameContext.jobProcessor.Schedule(1000, () =>
					{
						myShowImpassablePath = null;
						destroyImpossiblePath();
					}, "destroy path");
					return true;
				}
			}
			destroyImpossiblePath();
			return false;
		}

		/// <summary>
		/// Squared distance in x and y only; z is ignored. An empty list returns -1 with
		/// float.MaxValue, and a tie keeps the earlier index.
		/// </summary>
		static int getNearestDot(ActionList<Vector3> interactionDots, Vector3 point, out float minSqrMagnitude)
		{
			int result = -1;
			minSqrMagnitude = float.MaxValue;
			for (int dotIndex = 0; dotIndex < interactionDots.size(); dotIndex++)
			{
				Vector2 rel = new Vector2(point.x - interactionDots.get(dotIndex).x, point.y - interactionDots.get(dotIndex).y); //note "2d"
				if (rel.sqrMagnitude < minSqrMagnitude)
				{
					minSqrMagnitude = rel.sqrMagnitude;
					result = dotIndex;
				}
			}

			return result;
		}

		/// <summary>
		/// At each node it compares the squared length of the next step with the squared distance
		/// to the nearest dot; once the step is longer, the path is cut after that node. Example: a
		/// node at (0,0), the next at (3,0) (9), and a dot at (1,2) (5) give a path ending at (0,0)
		/// and that dot's index. Otherwise the dot nearest the last node is returned, so the path
		/// must be non-empty.
		/// </summary>
		static int cutPathToInteractionDots(List<Node<SpotNode>> path, ActionList<Vector3> interactionDots)
		{
			for (int i = 0; i < path.Count - 1; i++)
			{
				Node<SpotNode> a = path[i];
				Node<SpotNode> b = path[i + 1];
				Vector2 a2 = (Vector2)a.getValue().Position;
				Vector2 b2 = (Vector2)b.getValue().Position - a2;
				float d2;
				int dotIndex = getNearestDot(interactionDots, a2, out d2);
				if (b2.sqrMagnitude > d2)
				{
					for (int k = path.Count - 1; k > i; k--)
					{
						path.RemoveAt(k);
					}
					return dotIndex;
				}
			}

			Node<SpotNode> lastNode = path[path.Count - 1];
			return getNearestDot(interactionDots, lastNode.getValue().Position, out _);
		}

		/// <summary>
		/// A blocked spot costs 10000 instead of 1. A route through blocked spots is still found
		/// when no free route exists, and isPathPassable inspects such nodes later.
		/// </summary>
		static int costPathDelegate(SpotNode spot)
		{
			return !spot.isBlocked() ? 1 : 10000;
		}

		/// <summary>
		/// Returns null when from or to is missing, the target has no transform, or the graph has
		/// fewer than two nodes. The end spot is the spot nearest the named dot's world position
		/// when searchPathToDot finds one, otherwise nearest the target's position.
		/// </summary>
		public static List<Node<SpotNode>> findPath(Entity from, Entity to, Str interactionDotName = null, bool searchPathToDot = true,
			bool checkPathOnly = false)
		{
			if (from == null || to == null)
			{
				return null;
			}
			SpotNode startSpot = SpotManager.findNearestSpot(from.GetComponent<ObjectTransform>(ObjectTransform.index).GetPosition3D());

			ObjectTransform tdc = to.GetComponent<ObjectTransform>(ObjectTransform.index);
			if (tdc == null)
			{
				return null;
			}

			Vector3 pos;
			Dot interactionDot = DotComponent.FindDotOnEntity(to, interactionDotName);
			if (searchPathToDot && interactionDot != null)
			{
				pos = DotComponent.ComputeDotWorldPosition(to, interactionDot, tdc, false);
			}
			else
			{
				pos = tdc.GetPosition2D();
			}
			SpotNode endSpot = SpotManager.findNearestSpot(pos);
			pos.z = endSpot != null ? endSpot.myLayer : tdc.GetLayer();

			Graph<SpotNode> spotGraph = ((EELevelObject)LevelObject.getLevelObject()).getSpotGraph();
			// Node states are cleared before each search so marks from an earlier search do not
			// carry over.
			spotGraph.clearNodeStates();
			if (spotGraph.getNodesCount() < 2)
			{
				return null;
			}

			myPathResult.Clear();
			List<Node<SpotNode>> path = WaveSearch<SpotNode>.findPath(spotGraph.getNode(startSpot), spotGraph.getNode(endSpot),
				costPathDelegate, myPathResult);
			if (path != null)
			{
				// The dot list is filtered in two stages. First, dots are kept whose data equals
				// the name or contains the interaction string, and each gets a z offset by its
				// index. Then busy dots and any whose data differs from the name are dropped.
				// Example: three kept dots get +0, +0.0001 and +0.0002.
				if (!Str.isNullOrEmpty(interactionDotName))
				{
					myDotsResult.Clear();
					DotComponent entityDotsComponent = to.GetComponent<DotComponent>(DotComponent.index);
					entityDotsComponent.CollectDots(myDotsResult);

					for (int i = myDotsResult.Count - 1; i >= 0; i--)
					{
						if (myDotsResult[i].myData != interactionDotName && !myDotsResult[i].myData.String.Contains(SystemStrings.str_interaction.String))
						{
							myDotsResult.RemoveAt(i);
						}
					}

					//worker check Z order
					for (int i = myDotsResult.Count - 1; i >= 0; i--)
					{
						Dot dot = myDotsResult[i].clone();
						myDotsResult.RemoveAt(i);
						myDotsResult.Insert(i, dot);
						Vector3 a = dot.myPosition;
						dot.myPosition = new Vector3(a.x, a.y, a.z + i * 0.0001f); //value 0.0001f to allow hordes of workers to get to a single resource
					}

					for (int i = myDotsResult.Count - 1; i >= 0; i--)
					{
						Dot dot = myDotsResult[i];
						if (entityDotsComponent.IsBusyDot(dot.myId) || dot.myData != interactionDotName)
						{
							myDotsResult.RemoveAt(i);
						}
					}

					if (myDotsResult.Count > 0)
					{
						myDotsPositionsResult.clear();
						for (int i = 0; i < myDotsResult.Count; i++)
						{
							myDotsPositionsResult.add(DotComponent.ComputeDotWorldPosition(to, myDotsResult[i], tdc, false));
						}

						// The chosen dot is marked busy, so later searches on this target skip it,
						// and its world position becomes the end point of the appended node.
						int dotIndex = cutPathToInteractionDots(path, myDotsPositionsResult);
						entityDotsComponent.AddBusyDot(myDotsResult[dotIndex].myId);
						pos = myDotsPositionsResult.get(dotIndex);
					}
				}

				// Returns the spot-only path without the final node; any dot reservation made
				// above still stands.
				if (checkPathOnly)
				{
					return path;
				}
				//we need the last one because the path ends at the nearest spot point instead of the interaction dot
				SpotNode lastNode = new SpotNode(-1, 0, 0, endSpot.myLayer, null);
				var nodeValue = path[path.Count - 1].getValue();
				if (nodeValue.myEntity == null)
				{
					lastNode.Position = pos;
				}
				else
				{
					pos.z = lastNode.myLayer;
					lastNode.Position = pos;
				}
				path.Add(new Node<SpotNode>(lastNode));
			}
			return path;
		}

		/// <summary>
		/// Waypoints appear one after another with a delay of 5 times the index, so the fifth
		/// waypoint comes at 20. Each job is kept so teardown can cancel it.
		/// </summary>
		static void createWayPoint(List<Node<SpotNode>> path, int index)
		{
			ScheduledJob job = GameContext.jobProcessor.Schedule(5 * index, () => _createWayPoint(path, index), "show waypoints");
			myCreateImpassablePath.Add(job);
		}

		static readonly Str str_wrongpoint = Str.create("wrongpoint");
		static readonly Vector4 redRGBT = new Vector4(1f, 0f, 0f, 0.75f);
		static readonly Vector4 greenRGBT = new Vector4(0f, 1f, 0f, 0.75f);
		static readonly Str str_waypoint = Str.create("waypoint");

		/// <summary>
		/// A waypoint is red when the latched flag is set or its own node is blocked, and it then
		/// sets the flag. Because jobs run in index order, every waypoint after the first blocked
		/// node stays red.
		/// </summary>
		static void _createWayPoint(List<Node<SpotNode>> path, int index)
		{
			ForwardingEntity waypointEntity = EELevelObject.createEntityForAnimator(str_wrongpoint, SystemStrings.str_idle0);

			BaseObject waypoint = waypointEntity.GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject();
			Vector3 position = path[index].getValue().Position;

			if (bRedFlagForShowImpassablePath || path[index].getValue().isBlocked())
			{
				waypoint.rendererHolder.setRGBT(redRGBT);
				bRedFlagForShowImpassablePath = true;
			}
			else
			{
				waypoint.rendererHolder.setRGBT(greenRGBT);
			}

			waypoint.rendererHolder.updateShader();
			myImpossiblePath.Add(waypointEntity);
			LevelObject.getLevelObject().GridgroundLayer.addChild(waypoint, position, false);
			
			// Paths of five or fewer nodes use a progress of 1. Longer ones use 0.4 up to 60
			// percent of the length, then ramp up. Example: with 10 nodes, the ramp starts at 6
			// with a step of 0.6/4, so indices 0 to 6 get 0.4 and index 9 gets 0.85.
			float progress = 1f;
			if (path.Count > 5)
			{
				int startFadeOutIndex = (int) (path.Count * 0.6f);
				if (startFadeOutIndex > index)
				{
					progress = 0.4f;
				}
				else
				{
					int maxCounter = path.Count - startFadeOutIndex;
					progress = 0.4f + (index - startFadeOutIndex) * (0.6f / maxCounter);
				}
			}

			TweenController renderingComponent = waypointEntity.GetComponent<TweenController>(TweenController.index);
			if (renderingComponent != null)
			{
				ITweener intaValueTween = TweenFactory.BuildLiveEntityAlphaScaleSequence(waypointEntity, 0.2f, progress, true, true);
				if (intaValueTween != null)
				{
					TweenManager.addTween(intaValueTween);
					renderingComponent.AddTween(str_waypoint, intaValueTween);
				}
			}
		}

		/// <summary>
		/// Null is not passable and more than one blocked node is not passable. With exactly one
		/// blocked node, the path passes only when that node is last, or second to last before a
		/// terminator: [free, blocked, terminator] passes, [blocked, free] does not. No blocked
		/// nodes passes. Blockers come from the first blocked node.
		/// </summary>
		public static bool isPathPassable(List<Node<SpotNode>> path, out List<ForwardingEntity> blockers)
		{
			blockers = null;
			if (path == null)
			{
				return false;
			}

			int blockedPath = 0;
			for (int i = 0; i < path.Count; i++)
			{
				Node<SpotNode> node = path[i];
				if (node.getValue().isBlocked())
				{
					if (blockers == null)
					{
						blockers = node.getValue().getBlockers();
					}
					blockedPath++;
					if (blockedPath > 1)
					{
						return false;
					}
				}
			}

			if (blockedPath == 1)
			{
				SpotNode lastSpotNode = path[path.Count - 1].getValue();
				if (lastSpotNode.isTerminator())
				{
					SpotNode prevToBlocker = path[path.Count - 2].getValue();
					var result = prevToBlocker.isBlocked();
					if (result && blockers == null)
					{
						blockers = prevToBlocker.getBlockers();
					}
					return result;
				}
				else
				{
					return lastSpotNode.isBlocked();
				}
			}

			return true;
		}

		/// <summary>
		/// Fails when the role has no workers, and passes outright for roles that ignore spots. A
		/// path without a registered base counts as a failure. A failed check still passes when the
		/// target itself is the only blocker.
		/// </summary>
		public static bool isPathForActorPassable(Entity targetEntity, Str actorRole, bool searchPathToDot = true)
		{
			if (UnitWorkQueue.getTotalWorkersCount(actorRole) < 1)
			{
				return false;
			}

			GameObjectDescriptor gameObjectDescriptor = GameContext.gameObjectDescriptorManager.getDescriptor(actorRole);
			if (gameObjectDescriptor != null && gameObjectDescriptor.isIgnoreSpots())
			{
				return true;
			}

			List<ForwardingEntity> blockers = null;
			List<Node<SpotNode>> path = findPathTo(targetEntity, out WorkerBaseFeature workerBaseFeature, actorRole, searchPathToDot, true);
			if (path == null || workerBaseFeature == null || !isPathPassable(path, out blockers))
			{
				return blockers != null && blockers.Count == 1 && blockers[0] == targetEntity;
			}
			return true;
		}

		/// <summary>
		/// Without actor roles, only the generic worker role is checked, always searching to a dot;
		/// otherwise every role must pass with the feature's searchPathToDot.
		/// </summary>
		public static bool isAllRequiredPathsPassable(Entity targetEntity, ActorWorkFeature actorWorkFeature)
		{
			List<Str> actorRoles = actorWorkFeature.getActorRoles();
			if (actorRoles.Count == 0)
			{
				List<ForwardingEntity> blockers = null;
				List<Node<SpotNode>> path = findPathTo(targetEntity, out WorkerBaseFeature workerBaseFeature, SystemStrings.str_worker,
					true, true);
				if (path == null || workerBaseFeature == null || !isPathPassable(path, out blockers))
				{
					return blockers != null && blockers.Count == 1 && blockers[0] == targetEntity;
				}
				return true;
			}

			for (int i = 0; i < actorRoles.Count; i++)
			{
				if (!isPathForActorPassable(targetEntity, actorRoles[i], actorWorkFeature.searchPathToDot))
				{
					return false;
				}
			}
			return true;
		}

		public static bool isPathPassable(List<Node<SpotNode>> path)
		{
			return isPathPassable(path, out _);
		}

		/// <summary>
		/// It switches the worker's tree to run-to-work and plays the event's run sequence for its
		/// role, or the default run. The follower is then reset and given checkpoints and the
		/// atPlace callback. Finally the request and this base are stored in WorkerState, the
		/// cancel flag is cleared and the running flag is raised. Always returns true.
		/// </summary>
		public virtual bool processWorkRequest(AddEntityToQueueEvent evt, List<Node<SpotNode>> path, ForwardingEntity worker)
		{
			BrainComponent aiTreeComponent = worker.GetComponent<BrainComponent>(BrainComponent.index);
			aiTreeComponent.myBrain.setRootTask(AIEngine.getBTree(SystemStrings.str_runToWork));

			MeshAnimationComponent meshAnimatorComponent = worker.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
			MeshAnimator animator = meshAnimatorComponent.Animator();
			EntityBindings gameObjectDescriptorComponent = worker.GetComponent<EntityBindings>(EntityBindings.index);
			Str stateToRunTo = gameObjectDescriptorComponent.myGameObjectDescriptor.getRole();

			if (Str.isNullOrEmpty(evt.getActorData(stateToRunTo).myActorRunSequence))
			{
				animator.setSequence(SystemStrings.str_run0, SequenceSwitchType.Normal);
			}
			else
			{
				animator.setSequence(evt.getActorData(stateToRunTo).myActorRunSequence, SequenceSwitchType.Normal);
			}

			PathFollowerComponent pathFollowerComponent = worker.GetComponent<PathFollowerComponent>(PathFollowerComponent.index);
			pathFollowerComponent.Reset();
			pathFollowerComponent.isFollowing = true;
			animator.setActive(true);

			pathFollowerComponent.myAtPlace = () => atPlace(worker, pathFollowerComponent, evt.myEntity);

			// Spot-ignoring workers get one checkpoint at the target's default dot on its layer,
			// and path is not read, so it may be null here.
			if (gameObjectDescriptorComponent.myGameObjectDescriptor != null && gameObjectDescriptorComponent.myGameObjectDescriptor.isIgnoreSpots())
			{
				Vector3 position = DotComponent.GetDotPosition(evt.myEntity, null);
				position.z = evt.myEntity.GetComponent<ObjectTransform>(ObjectTransform.index).GetLayer();
				pathFollowerComponent.myCheckpoints.Add(position);
			}
			else
			{
				// Each node becomes a checkpoint with the spot layer as z; FinishSpot ends as the
				// last node that is not a terminator.
				for (int i = 0; i < path.Count; i++) //path should be valid if we fired the event
				{
					SpotNode spotNode = path[i].getValue();
					Vector2 p = (Vector2)spotNode.Position;
					pathFollowerComponent.myCheckpoints.Add(new Vector3(p.x, p.y, spotNode.myLayer));
					if (!spotNode.isTerminator())
					{
						pathFollowerComponent.FinishSpot = spotNode;
					}
				}
			}

			WorkerState workerCompoment = worker.GetComponent<WorkerState>(WorkerState.index);
			workerCompoment.myWorkRequest = evt;
			workerCompoment.myWorkerBaseFeature = this;
			workerCompoment.myIsCancelled = false;
			workerCompoment.myGameObjectDescriptorComponent = evt.myEntity.GetComponent<EntityBindings>(EntityBindings.index);
			aiTreeComponent.myBrain.setBoolVar(SystemStrings.str_IsRunningToWork, true);
			GameContext.eventRouter.fireEvent(new WorkerRunningToEntity(worker, stateToRunTo, evt.myEntity));
			return true;
		}

		/// <summary>
		/// Margin added to every side of the target box in atPlace; it is also the whole box around
		/// a point target with empty bounds.
		/// </summary>
		const float DIST = 0.08f;
		/// <summary>
		/// When set, atPlace draws its test box with drawGizmos.
		/// </summary>
		static bool USE_GIZMO = false;
		static List<LineRenderer> _lineRenderers = new List<LineRenderer>();
		/// <summary>
		/// Returns true, with the target's default dot position and empty bounds, when the target's
		/// descriptor has no workerBase feature; otherwise it returns false with zero values and
		/// the caller fills them.
		/// </summary>
		static bool getTargetForUnitWithoutBase(Entity target, out Vector2 targetPosition, out Bounds boundsTarget)
		{
			var gameObjectDescriptorComponent = target.GetComponent<EntityBindings>(EntityBindings.index);
			var workerBaseFeature = gameObjectDescriptorComponent.myGameObjectDescriptor.getFeature(SystemStrings.str_workerBase) as WorkerBaseFeature;
			if (workerBaseFeature == null)
			{
				targetPosition = (Vector2)DotComponent.GetDotPosition(target, null);
				boundsTarget = new Bounds();
				return true;
			}
			targetPosition = Vector2.zero;
			boundsTarget = new Bounds();
			return false;
		}
		/// <summary>
		/// Arrival check run by the path follower. A dead target returns false before the null
		/// checks. It also returns false while more than seven checkpoints remain (10 checkpoints
		/// at index 2 leave 8), or while the target has an interaction dot unless ignoreDots is
		/// set.
		/// </summary>
		public static bool atPlace(Entity worker, PathFollowerComponent pfcWorker, Entity target, bool ignoreDots = false)
		{
			if (!target.isAlive())
			{
				return false;
			}

			if (worker == null)
			{
				throw new ParseException("worker cannot be null");
			}
			if (pfcWorker == null)
			{
				throw new ParseException("pfcWorker cannot be null");
			}
			if (target == null)
			{
				throw new ParseException("target cannot be null");
			}
			if ((pfcWorker.myCheckpoints.Count - pfcWorker.myCurrentCheckpoint) > 7)
			{
				return false; //not enough to check
			}

			if (!ignoreDots && DotComponent.FindDotOnEntity(target, SystemStrings.str_interaction) != null)
			{
				return false;
			}

			ObjectTransform tdcWorker = worker.GetComponent<ObjectTransform>(ObjectTransform.index);
			if (tdcWorker == null)
			{
				throw new LoadException("tdcWorker cannot be null");
			}
			Vector2 workerPosition2 = (Vector2)DotComponent.GetDotPosition(worker, null);

			ObjectTransform tdcTarget = target.GetComponent<ObjectTransform>(ObjectTransform.index);
			if (tdcTarget == null)
			{
				throw new LoadException("tdcTarget cannot be null");
			}
			BaseObject maTarget = tdcTarget.GetBaseObject();
			if (maTarget == null)
			{
				throw new LoadException("maTarget cannot be null");
			}

			bool haveIntersecton;
			Vector2 offset;
			// When the bounds test succeeds, the worker is pushed back by the returned offset and
			// counts as arrived. An intersection that the test rejects counts as not arrived.
			// Without intersection a box test decides.
			if (maTarget.areBoundsIntersects(tdcWorker.GetBaseObject(), out haveIntersecton, out offset))
			{
				Vector2 pos = tdcWorker.GetPosition2D() - offset;
				tdcWorker.SetPosition(pos.x, pos.y);
				tdcWorker.ApplyTransform();
				return true;
			}
			else if(haveIntersecton)
			{
				return false;
			}
			else
			{
				Vector2 targetPosition;
				Bounds boundsTarget;
				if (!getTargetForUnitWithoutBase(target, out targetPosition, out boundsTarget))
				{
					targetPosition = (Vector2)DotComponent.GetDotPosition(target, Str.Empty);
					boundsTarget = maTarget.calculateFrameAABB();
				}

				// Example: a point target at (2,3) gives x in [1.92, 2.08] and y in [2.92, 3.08],
				// so a worker at (2.05, 3.0) has arrived.
				float minX = targetPosition.x + boundsTarget.min.x - DIST;
				float maxX = targetPosition.x + boundsTarget.max.x + DIST;

				float minY = targetPosition.y + boundsTarget.min.y - DIST;
				float maxY = targetPosition.y + boundsTarget.max.y + DIST;
				if (USE_GIZMO)
				{
					drawGizmos(minX, minY, maxY, maxX, workerPosition2);
				}

				return
					(workerPosition2.x >= minX) && (workerPosition2.x <= maxX) &&
					(workerPosition2.y >= minY) && (workerPosition2.y <= maxY);
			}
		}

		/// <summary>
		/// Debug drawing that destroys the previous lines, then draws the test box in red and a
		/// short yellow diagonal at the worker. Each call builds new Material instances.
		/// </summary>
		private static void drawGizmos(float minX, float minY, float maxY, float maxX, Vector2 workerPosition2)
		{
			for (int i = 0; i < _lineRenderers.Count; ++i)
			{
				BaseObject.destroy(_lineRenderers[i]);
			}
			_lineRenderers.Clear();

			const float borderWidth = 0.02f;

			Vector3 topLeft = new Vector3(minX, minY, 0);
			Vector3 bottomLeft = new Vector3(minX, maxY, 0);
			Vector3 bottomRight = new Vector3(maxX, maxY, 0);
			Vector3 topRight = new Vector3(maxX, minY, 0);
			LineRenderer lr = DrawUtils.createLine(topLeft, bottomLeft, borderWidth, borderWidth);
			lr.sharedMaterial = new Material(Shader.Find("Unlit/Color"));
			lr.sharedMaterial.color = UnityEngine.Color.red;
			_lineRenderers.Add(lr);

			lr = DrawUtils.createLine(bottomLeft, bottomRight, borderWidth, borderWidth);
			lr.sharedMaterial = new Material(Shader.Find("Unlit/Color"));
			lr.sharedMaterial.color = UnityEngine.Color.red;
			_lineRenderers.Add(lr);

			lr = DrawUtils.createLine(bottomRight, topRight, borderWidth, borderWidth);
			lr.sharedMaterial = new Material(Shader.Find("Unlit/Color"));
			lr.sharedMaterial.color = UnityEngine.Color.red;
			_lineRenderers.Add(lr);

			lr = DrawUtils.createLine(topRight, topLeft, borderWidth, borderWidth);
			lr.sharedMaterial = new Material(Shader.Find("Unlit/Color"));
			lr.sharedMaterial.color = UnityEngine.Color.red;
			_lineRenderers.Add(lr);

			Vector3 pointA = new Vector3(workerPosition2.x - 0.01f, workerPosition2.y - 0.01f, 0f);
			Vector3 pointB = new Vector3(workerPosition2.x + 0.01f, workerPosition2.y + 0.01f, 0f);
			lr = DrawUtils.createLine(pointA, pointB, 0.05f, 0.05f);
			lr.sharedMaterial = new Material(Shader.Find("Unlit/Color"));
			lr.sharedMaterial.color = UnityEngine.Color.yellow;
			_lineRenderers.Add(lr);
		}
	}
}
