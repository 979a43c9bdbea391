/*
 * Schedules each configured idle animation at random intervals and plays it only while the entity
 * shows its base sequence and the blackboard holds the parked flag. Each animation's pending job
 * is kept in the blackboard under that animation's id, so queuing again cancels the earlier job
 * and unbind can cancel the current one. An animation returns to the base sequence either after
 * idleTime, through a separate job, or, when idleTime is 0, after its end hook has fired enough
 * times. bind sets the parked flag and a per-feature marker, and unbind cleans up only when that
 * marker is present.
 */
using Audio;
using Collections;
using Editor;
using EditorEvents;
using Tweening;
using ni.animation.mesh;
using ni.events;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.game.logic.features
{
	/**
	 * IdleAnimationFeature
	 *
	 * Plays idle animations at random intervals while the entity is parked
	 */
	public class IdleAnimationFeature : FeatureBase
	{
		private readonly ActionList<Animation> myAnimations = new ActionList<Animation>(8);

		/// <summary>
		/// Blackboard key for the pending return-to-base job; the same key is used for all
		/// animations of this feature.
		/// </summary>
		private static readonly Str cancelIdle = Str.create("cancelIdle");
		private Str myBaseAnimation;
		private SequenceSwitchType mySkipBaseIn;

		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			
			myBaseAnimation = json.getStr("base");
			// Only a true value changes the mode; otherwise mySkipBaseIn keeps the enum's default
			// value.
			if (json.getBool("skipBaseIn", false))
			{
				mySkipBaseIn = SequenceSwitchType.Force;
			}
			
			JsonSerializer.Array sequencePackArray = json.getArray("animations");

			if (sequencePackArray != null)
			{
				for (int i = 0; i < sequencePackArray.size(); i++)
				{
					JsonSerializer subFeatureItem = sequencePackArray.getItem(i);

					Animation animation = new Animation();
					// Ids follow the array index, such as idleAnim.0 and idleAnim.1, and serve
					// both as blackboard keys for each animation's queue job and as the job names.
					animation.animId = Str.create("idleAnim."+i);
					animation.name = subFeatureItem.getStr("name");
					animation.idleTime = subFeatureItem.getInt("idleTime", 0);
					animation.idleCount = subFeatureItem.getInt("idleCount", 0);
					animation.rMin = subFeatureItem.getInt("randMin", 0);
					animation.rMax = subFeatureItem.getInt("randMax", 0);
					
					myAnimations.add(animation);
				}
			}
		}

		private void queue(ForwardingEntity entity, MeshAnimationComponent mac, Animation animation, BlackboardComponent bbc)
		{
			// After a random delay from randMin and randMax, tries to play the animation and then
			// always queues itself again, so the cycle repeats until the job is cancelled.
			ScheduledJob animationQueueJob = GameContext.gameplayProcessor.ScheduleRandom(animation.rMin,
				animation.rMax, () =>
				{
					// If the base sequence is not current or the parked flag is missing, this
					// round is skipped, but the requeue below still happens.
					if (mac.Animator().getCurrentSequenceName(false) == myBaseAnimation && entity.GetComponent<BlackboardComponent>(BlackboardComponent.index).myBlackboard.get(SystemStrings.str_worker_parked) != null)
					{
						AnimationComponent deltaTimeUpdaterComponent = entity.GetComponent<AnimationComponent>(AnimationComponent.index);
						// The sequence switches inside the Stop callback, and playback restarts
						// afterwards.
						deltaTimeUpdaterComponent.Stop(() =>
						{
							mac.Animator().setSequence(animation.name, SequenceSwitchType.Normal);
							deltaTimeUpdaterComponent.StartPlaying();
						}, SequenceSwitchType.Normal);

						// 1. if playtime is set
						if (animation.idleTime > 0)
						{
							ScheduledJob cancelIdleJob = GameContext.gameplayProcessor.Schedule(animation.idleTime,
								() =>
								{
									// Returns to base only if this animation is still current, so
									// a sequence changed in the meantime is left alone.
									if (mac.Animator().getCurrentSequenceName(false) == animation.name)
									{
										deltaTimeUpdaterComponent.Stop(() =>
										{
											mac.Animator().setSequence(myBaseAnimation, mySkipBaseIn);
											deltaTimeUpdaterComponent.StartPlaying();
										}, SequenceSwitchType.Normal);
									}
								}, "cancelIdleAnimation",false);

							bbc.myBlackboard.set(cancelIdle, cancelIdleJob);
						}
						// 2. if count is used
						else
						{
							Sequence targetSequence = mac.Animator().getSequence(animation.name);

							targetSequence.endOfAnimationHook = () =>
							{
								animation.idleCurrentCount++;
								// The hook must fire idleCount * 2 times: with idleCount 3, the
								// sixth call resets the counter to 0 and switches back, and with
								// idleCount 0 the first call does.
								if (animation.idleCurrentCount >= animation.idleCount * 2)
								{
									animation.idleCurrentCount = 0;
									deltaTimeUpdaterComponent.Stop(() =>
									{
										// The hook removes itself, so later plays of this sequence
										// are not counted.
										targetSequence.endOfAnimationHook = null;
										mac.Animator().setSequence(myBaseAnimation, mySkipBaseIn);
										deltaTimeUpdaterComponent.StartPlaying();
									}, SequenceSwitchType.Normal);
								}
							};
						}
					}

					queue(entity, mac, animation, bbc);
				}, animation.animId.String);

			// Any earlier job for this animation is cancelled before the new one takes its
			// blackboard slot.
			ScheduledJob previousEvent = bbc.myBlackboard.get(animation.animId) as ScheduledJob;
			if (previousEvent != null)
			{
				GameContext.gameplayProcessor.Cancel(previousEvent);
			}
			bbc.myBlackboard.set(animation.animId, animationQueueJob);
		}

		public override void bind(ForwardingEntity entity)
		{
			base.bind(entity);

			BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);

			blackboardComponent.myBlackboard.set(SystemStrings.str_worker_parked, true);
			// The per-feature key built from myId lets unbind tell whether this feature was bound
			// to the entity.
			blackboardComponent.myBlackboard.set(Str.create("IdleAnimationFeature" + myId), true);
			
			MeshAnimationComponent meshAnimatorComponent = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
			
			for (int i = 0; i < myAnimations.size(); i++)
			{
				Animation animation = myAnimations.get(i);
				queue(entity, meshAnimatorComponent, animation, blackboardComponent);
			}
		}

		public override void unbind(ForwardingEntity entity)
		{
			BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
			MeshAnimationComponent meshAnimatorComponent = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);

			Str str_featureId =  Str.create("IdleAnimationFeature" + myId);
			// Without the marker, only the base unbind runs and no jobs or hooks are touched.
			if (!blackboardComponent.myBlackboard.containsKey(str_featureId))
			{
				base.unbind(entity);
				
				return;
			}
			else
			{
				blackboardComponent.myBlackboard.remove(str_featureId);
			}
			
			for (int i = 0; i < myAnimations.size(); i++)
			{
				Animation animation = myAnimations.get(i);
				
				ScheduledJob queueJob = blackboardComponent.myBlackboard.get(animation.animId) as ScheduledJob;
				if (queueJob != null)
				{
					GameContext.gameplayProcessor.Cancel(queueJob);
					blackboardComponent.myBlackboard.remove(animation.animId);
				}
				
				// Clears the count-mode hook, which may still be attached if an animation was
				// playing.
				meshAnimatorComponent.Animator()
					.getSequence(animation.name).endOfAnimationHook = null;
			}

			ScheduledJob cancelIdleJob = blackboardComponent.myBlackboard.get(cancelIdle) as ScheduledJob;
			if (cancelIdleJob != null)
			{
				GameContext.gameplayProcessor.Cancel(cancelIdleJob);
				blackboardComponent.myBlackboard.remove(cancelIdle);
			}
			
			// Forces the base sequence so the entity does not stay in an idle animation after
			// unbinding.
			meshAnimatorComponent.Animator().setSequence(myBaseAnimation, SequenceSwitchType.Force);

			base.unbind(entity);
		}

		/// <summary>
		/// Settings for one idle animation; idleCurrentCount is play state stored on this shared
		/// instance, so it carries over between queue rounds.
		/// </summary>
		public class Animation
		{
			public Str name;
			public int idleTime;
			public int idleCount;
			public int idleCurrentCount;
			public Str animId;
			public int rMin;
			public int rMax;

			public Animation()
			{
				
			}

			public Animation(Str name, int idleCount)
			{
				this.name = name;
				this.idleCount = idleCount;
			}
		}
	}
}
