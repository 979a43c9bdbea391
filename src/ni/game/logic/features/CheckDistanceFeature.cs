/*
 * Watches, every frame, the distance from a bound entity to each entity with a given role, and
 * runs one action list when a target comes closer than the threshold and another when it moves
 * beyond it. Bind stores the per-frame callback on the entity's blackboard under the feature's
 * label, first removing any earlier one from the frame listeners. Unbind removes it from both the
 * frame listeners and the blackboard.
 */
using UnityEngine;
using ni.game.based;
using ni.game.logic.actions;
using ni.serialization;
using ni.utils.calc;
using ni.utils.str;
using Tweening;
using Collections;
using EditorEvents;
using Editor;
using Audio;

namespace ni.game.logic.features
{
	public class CheckDistanceFeature : FeatureBase
	{
		private Str myTargetDot = Str.Empty;
		private Str mySourceDot = Str.Empty;
		private Str myToRole;
		private Str myLabel;
		private float myDistance;
		private readonly ActionList<ActionBase> myActionsMore = new ActionList<ActionBase>(8);
		private readonly ActionList<ActionBase> myActionsLess = new ActionList<ActionBase>(8);
		private bool myActWithTo;

		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			myTargetDot = json.getStr("targetDot");
			mySourceDot = json.getStr("sourceDot");
			myToRole = json.getStr("to");
			myLabel = json.getStr("label");
			// Pixels convert to world units at 100 per unit; for example, 250 gives 2.5.
			myDistance = json.getInt("distanceInPixels") / 100f;
			myActWithTo = json.getBool("actWithTo", false);
			JsonSerializer.Array actions = json.getArray("actionsMore");
			if(actions != null)
			{
				for(int i = 0; i < actions.size(); i++)
				{
					JsonSerializer child = actions.getItem(i);
					myActionsMore.add(ActionFabric.loadFromJson(child));
				}
			}

			actions = json.getArray("actionsLess");
			if(actions != null)
			{
				for(int i = 0; i < actions.size(); i++)
				{
					JsonSerializer child = actions.getItem(i);
					myActionsLess.add(ActionFabric.loadFromJson(child));
				}
			}
		}

		private FloatCallback createLambda(ForwardingEntity from)
		{
			// Per-binding set of targets currently inside the threshold, so each crossing triggers
			// its actions once rather than on every frame.
			System.Collections.Generic.HashSet<ForwardingEntity> nearTargets = new System.Collections.Generic.HashSet<ForwardingEntity>();
			ObjectTransform tdcFrom = from.GetComponent<ObjectTransform>(ObjectTransform.index);
			return (float elapsed) => {
					var list = GameContext.gameObjectDescriptorManager.getEntitiesWithRole(myToRole);
					if(list.Count == 0)
					{
						return;
					}
					for(int i = 0; i < list.Count; i++)
					{
						ForwardingEntity to = list[i];
						ObjectTransform tdcTo = to.GetComponent<ObjectTransform>(ObjectTransform.index);
						// Targets without an ObjectTransform are skipped.
						if(tdcTo != null)
						{
							Vector2 fromPos;
							// Positions come from the named dots when set, otherwise from the
							// transforms; the source position is recomputed for every target.
							if(mySourceDot != Str.Empty)
							{
								fromPos = (Vector2)DotComponent.GetDotPosition(from, mySourceDot);
							}
							else
							{
								fromPos = tdcFrom.GetPosition2D();
							}

							Vector2 toPos;
							if(myTargetDot != Str.Empty)
							{
								toPos = (Vector2)DotComponent.GetDotPosition(to, myTargetDot);
							}
							else
							{
								toPos = tdcTo.GetPosition2D();
							}
							Vector2 dif = fromPos - toPos;
							// bMore means the target was last seen outside; a distance exactly
							// equal to myDistance changes nothing in either direction.
							bool bMore = !nearTargets.Contains(to);
							if(dif.magnitude < myDistance && bMore)
							{
								nearTargets.Add(to);
								// actWithTo chooses whether the actions run on the target or on
								// the bound entity.
								ActionBase.processAllActions(this, myActionsLess, myActWithTo ? to : from, () => { });
							}
							else if(dif.magnitude > myDistance && !bMore)
							{
								nearTargets.Remove(to);
								ActionBase.processAllActions(this, myActionsMore, myActWithTo ? to : from, () => { });
							}
						}
					}
			};
		}

		public override void bind(ForwardingEntity entity)
		{
			base.bind(entity);
			BlackboardComponent cb= entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
			// Removes a callback left under the same label, so an entity bound twice keeps a
			// single frame listener.
			FloatCallback listener = cb.myBlackboard.get(myLabel) as FloatCallback;
			if(listener != null)
			{
				GameContext.gameplayProcessor.RemoveFrameListener(listener);
			}
			listener = createLambda(entity);
			cb.myBlackboard.set(myLabel, listener);
			GameContext.gameplayProcessor.AddFrameListener(listener);
		}

		public override void unbind(ForwardingEntity entity)
		{
			base.unbind(entity);
			BlackboardComponent cb = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
			GameContext.gameplayProcessor.RemoveFrameListener(cb.myBlackboard.get(myLabel) as FloatCallback);
			cb.myBlackboard.remove(myLabel);
		}
	}
}
