/*
 * Plays an idle sequence on the entity's mesh animator, then switches back to a previous sequence
 * and completes, either after a timed stop or after a number of sequence ends.
 */
using Audio;
using Editor;
using EditorEvents;
using ni.animation.mesh;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using Tweening;

namespace ni
{
	namespace game
	{
		namespace logic
		{
			namespace actions
			{
				public class PlayIdleAnimationAction : ActionBase
				{
					private ni.utils.str.Str mySequence;
					private ni.utils.str.Str myOldSequence;
					private int idleTime;
					private int playTimes;

					public override ActionBase createInstance()
					{
						return new PlayIdleAnimationAction();
					}

					public override void loadFromJson(JsonSerializer actionJson)
					{
						base.loadFromJson(actionJson);
						
						mySequence = actionJson.getStr("sequence");
						myOldSequence = actionJson.getStr("oldSequence");
						idleTime = actionJson.getInt("idleTime", 0);
						playTimes = actionJson.getInt("playTimes", 1);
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
							MeshAnimationComponent mac = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
							if (mac != null && mac.Animator() != null)
							{
								// Without a configured old sequence, the one currently playing is
								// remembered before switching.
								Str oldSequence = myOldSequence;
								if (Str.isNullOrEmpty(oldSequence))
								{
									oldSequence = mac.Animator().getCurrentSequenceName(false);
								}

								mac.Animator().setSequence(mySequence, SequenceSwitchType.Normal);
								// A positive idleTime uses a timer: afterwards the
								// AnimationComponent is stopped, and its stop callback restores
								// the old sequence, resumes playing and completes.
								if (idleTime > 0)
								{
									AnimationComponent deltaTimeUpdaterComponent = entity.GetComponent<AnimationComponent>(AnimationComponent.index);
									GameContext.gameplayProcessor.Schedule(idleTime, () => deltaTimeUpdaterComponent.Stop(() =>
									{
										mac.Animator().setSequence(oldSequence, SequenceSwitchType.Normal);
										deltaTimeUpdaterComponent.StartPlaying();
										complete();
									}, SequenceSwitchType.Normal), "cancelIdleAnimation", false, 0);
								}
								else
								{
									// Otherwise an end-of-animation hook counts plays; e.g.
									// playTimes 2 completes on the second end, and 0 or less
									// completes on the first.
									int playsLeft = playTimes;
									mac.Animator().setEndAnimationHook(() =>
									{
										--playsLeft;
										if (playsLeft <= 0)
										{
											// The hook is cleared before switching back, so ends
											// of the restored sequence are not counted.
											mac.Animator().setEndAnimationHook(null);
											mac.Animator().setSequence(oldSequence, SequenceSwitchType.Force);
											complete();
										}
									});
								}
							}
							else
							{
								complete();
							}
						}
						else
						{
							complete();
						}
					}
				}
			}
		}
	}
}
