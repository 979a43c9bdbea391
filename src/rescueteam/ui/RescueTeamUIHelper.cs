/*
 * Shared UI helpers: edge-anchored placement of logos, buttons and a stretched bottom panel
 * against the camera's horizontal bounds, a small-icon name lookup, and a pooled pulsing-circles
 * effect on entities. The effect runs one circle at once and, optionally, a repeating job whose
 * handle is kept on the entity's blackboard so it can be cancelled. Each circle comes from a
 * per-colour stack, grows and fades through tweens, and goes back to its stack when the fade ends.
 * myUsedCircles tracks circles out of the pool, so a level-unload listener, registered once, can
 * return them all.
 */
using System;
using System.Collections.Generic;
using App;
using Audio;
using Collections;
using Editor;
using ni.animation;
using ni.animation.mesh;
using ni.camera;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.logic;
using ni.ui;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using Tweening;
using UnityEngine;
using rescueteam;

namespace rescueteam.ui
{
	public static class RescueTeamUIHelper
	{
		private static readonly Dictionary<Str, Str> customIconsDictionary = new Dictionary<Str, Str>();
		private static readonly Str str_otherCirclesRunnerJob = Str.create("otherCirclesRunnerJob");
		private static readonly Vector3 circlePosition = new Vector3(0, 0, 0.0003f);
		private static readonly Str str_resourceRed = Str.create("highlight2");
		private static readonly Str str_resourceGreen = Str.create("highlight1");
		private static readonly Str str_resourceBlue = Str.create("highlightblue");
		
		/// <summary>
		/// Holds free circles keyed by colour. A circle's name, set at creation, is the only link
		/// from the circle back to its key here.
		/// </summary>
		private static readonly KeyValueMap<Str, Stack<MeshAnimator>> myCirclesPool = new KeyValueMap<Str, Stack<MeshAnimator>>();
		/// <summary>
		/// Holds circles currently handed out. Each take from the pool adds one, and freeCircle
		/// removes it, except in the level-unload sweep, which clears the list in one go.
		/// </summary>
		private static readonly List<MeshAnimator> myUsedCircles = new List<MeshAnimator>();
		/// <summary>
		/// Created lazily on the first free and kept inactive, so circles parented under it are
		/// hidden.
		/// </summary>
		private static BaseObject myCirclesHolder;
		private static readonly Vector3 defaultCircleScale = new Vector3(1, 0.5f, 1);
		private static IListenerHolder myLevelUnloadedListener;
		
		public const int maxCirclesCount = 100500;

		public static void setLogoPosition(MeshAnimatorObject logo)
		{
			if (logo != null)
			{
				Vector3 lp = logo.transform.localPosition;
				// Puts the logo's left edge on the camera's left bound: centre = minX + half
				// width, rounded to two decimals.
				logo.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(CameraUtils.getMinX() + logo.getBoundsSize().x / 2f, 2), lp.y, lp.z);
			}
		}
		public static void setSmallLogoPosition(MeshAnimatorObject logo)
		{
			if (logo != null)
			{
				Vector3 lp = logo.transform.localPosition;
				logo.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(CameraUtils.getMinX() + 2.38f, 2), lp.y, lp.z);
			}
		}

		public static void setBottomPanelPositionAndSize(Multiline backgroundMultiline, TextObjectTMP infoText, float minPartWidth = -1)
		{
			if (backgroundMultiline != null && infoText != null)
			{
				if (minPartWidth < 0)
				{
					// The default minimum width is twice how far the 16:9 right bound exceeds
					// 8.32, and is never negative.
					minPartWidth = Math.Max((CameraUtils.getMaxX16x9() - 8.32f) * 2, 0);
				}
				// Text width 10 and minimum 2 give part 2 a width of max(4.4, 2) = 4.4.
				float bgWidth = Math.Max(infoText.getTextWidth() - 5.6f, minPartWidth);
				backgroundMultiline.setPartWidth(2, bgWidth);
				backgroundMultiline.applyModifications();
				// The background moves left in world space by half its new width, and the text
				// moves right by the same amount in local space.
				backgroundMultiline.transform.position += new Vector3(-backgroundMultiline.getWindowWidth() / 2, 0, 0);
				infoText.transform.localPosition += new Vector3(backgroundMultiline.getWindowWidth() / 2, 0, 0);
			}
		}
		
		public static void setLeftBottomButtonPosition(NIButtonMesh button)
		{
			if (button != null)
			{
				Vector3 lp = button.transform.localPosition;
				button.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(CameraUtils.getMinX() + 1.6f, 2), lp.y, lp.z);				
			}
		}
		
		public static void setRightBottomButtonPosition(NIButtonMesh button)
		{
			if (button != null)
			{
				Vector3 lp = button.transform.localPosition;
				button.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(CameraUtils.getMaxX() - 1.6f, 2), lp.y, lp.z);				
			}
		}

		public static Str getCustomSmallIconName(Str iconName)
		{
			// An explicit entry wins. Otherwise a large sources icon maps to its small form
			// (sourcesicolarge3 becomes sourcesico3), and any other name is returned unchanged.
			if (customIconsDictionary.ContainsKey(iconName))
			{
				return customIconsDictionary[iconName];
			}
			if (iconName.String.StartsWith("sourcesicolarge"))
			{
				return Str.create(iconName.String.Replace("sourcesicolarge", "sourcesico"));
			}
			return iconName;
		}
		
		public static void removeCirclesEffect(Entity entity)
		{
			// Only the repeating job is cancelled. Circles already running keep their tweens and
			// return to the pool when their fades finish.
			ScheduledJob otherCirclesRunnerJob = (ScheduledJob) EntityUtils.getObjectFromBlackboard(entity, str_otherCirclesRunnerJob);
			if (otherCirclesRunnerJob != null)
			{
				GameContext.gameplayProcessor.Cancel(otherCirclesRunnerJob);
			}
		}
		
		public static void addCirclesEffect(Entity entity, Str circlesColor = null, int circlesCount = maxCirclesCount, bool stopOnClick = false)
		{
			if (circlesColor == null)
			{
				circlesColor = SystemStrings.str_green;
			}
			// Cancelling first keeps repeated calls on one entity from leaving two repeating jobs,
			// since the blackboard holds only one handle.
			removeCirclesEffect(entity);
			MeshAnimationComponent meshAnimationComponent = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
			GameContext.gameplayProcessor.Schedule(0, () => _runCircle(meshAnimationComponent.Animator(), circlesColor), "FirstCircleRunnerJob");
			if (circlesCount > 1)
			{
				// The remaining circles come from a job scheduled with delay 800 and count
				// circlesCount - 1. With a count of 1, no job is made and nothing is stored on the
				// blackboard.
				ScheduledJob otherCirclesRunnerJob = GameContext.gameplayProcessor.Schedule(800, () => _runCircle(meshAnimationComponent.Animator(), circlesColor), "OtherCirclesRunnerJob", true, circlesCount - 1);
				EntityUtils.setBlackboardValue(entity, str_otherCirclesRunnerJob, otherCirclesRunnerJob);
			}
			if (stopOnClick)
			{
				IListenerHolder mouseClickListener = null;
				// The click listener is registered only after the 1000 delay. On the first click
				// after that, it unregisters itself and cancels the repeating job.
				// mouseClickListener is assigned before any event can reach the handler.
				GameContext.gameplayProcessor.Schedule(1000, () =>
				{
					mouseClickListener = GameContext.eventRouter.registerListener<MouseClickEvent>(event_ =>
					{
						mouseClickListener.unlisten();
						removeCirclesEffect(entity);
					});
				}, "addRemoveSelectorsListener");
			}
			
			if (myLevelUnloadedListener == null)
			{
				// Stored in a static field, so the listener is registered once. It frees circles
				// by index without removing each entry, then clears the list, because removing
				// while walking forward would skip items.
				myLevelUnloadedListener = GameContext.eventRouter.registerListener<LevelUnLoadedEvent>(event_ =>
				{
					for (int i = 0; i < myUsedCircles.Count; i++)
					{
						freeCircle(myUsedCircles[i], false);
					}	
					myUsedCircles.Clear();
				});
			}
		}

		private static void _runCircle(BaseObject parent, Str circlesColor)
		{
			// A pooled circle can come back scaled up and fully faded, so scale and alpha are
			// reset before the tweens start.
			MeshAnimator circle = getCircleFromPool(circlesColor);
			parent.addChild(circle, circlePosition);
			circle.transform.localScale = defaultCircleScale;
			circle.rendererHolder.setAlpha(1);
			circle.rendererHolder.updateShader();
			TweenManager.addTween(TweenFactory.BuildTransformRangeTween(circle.transform, 0.3f, 2.4f, true, 3));
			// Over a duration of 3, the circle's z drifts from circlePosition.z up by 0.001.
			TweenManager.addTween(new FloatTween(3, 0f, 0.001f, EaseFunctions2.Linear, value =>
			{
				circle.transform.localPosition = new Vector3(circle.transform.localPosition.x, circle.transform.localPosition.y, circlePosition.z + (float) value);
			}, true));
			// The fade is built now but started only after the 2300 delay, and its callback
			// returns the circle to the pool.
			ITweener alphaTween = TweenFactory.BuildAlphableFadeTween(circle.rendererHolder, true, 1, 0, 0.7f, null);
			alphaTween.SetCallback(() =>
			{
				freeCircle(circle);
			});
			GameContext.gameplayProcessor.Schedule(2300, () =>
			{
				TweenManager.addTween(alphaTween);
			}, "AlphaTweenRunnerJob");
		}

		private static MeshAnimator getCircleFromPool(Str circlesColor)
		{
			Stack<MeshAnimator> circlesStack = getCirclesStack(circlesColor);
			if (circlesStack.Count == 0)
			{
				// A new circle takes its mesh from the colour's resource (red, blue, otherwise
				// green). It is named circle_ plus the colour, which freeCircle later reads to
				// find its stack.
				MeshAnimator result = (MeshAnimator) AnimatorRegistry.createFromResource(getCirclesResourceName(circlesColor));
				result.setSequence(SystemStrings.str_idle0);
				result.name = "circle_" + circlesColor;
				result.transform.localScale = defaultCircleScale;
				myUsedCircles.Add(result);
				return result;
			}
			MeshAnimator circle = circlesStack.Pop();
			myUsedCircles.Add(circle);
			return circle;
		}

			
		private static void freeCircle(MeshAnimator circle, bool removeFromUsedCirclesList = true)
		{
			if (myCirclesHolder == null)
			{
				myCirclesHolder = BaseObject.createObject<BaseObject>();
				myCirclesHolder.name = "CirclesHolder";
				GameContext.addObject(myCirclesHolder);
				myCirclesHolder.setActive(false);
			}
			// Reparenting under the inactive holder hides the circle and detaches it from the
			// entity.
			myCirclesHolder.addChild(circle, default(Vector3));
			getCirclesStack(getColorByCircleName(circle.name)).Push(circle);
			if (removeFromUsedCirclesList)
			{
				myUsedCircles.Remove(circle);
			}
		}

		private static Stack<MeshAnimator> getCirclesStack(Str color)
		{
			Stack<MeshAnimator> circlesColorStack = myCirclesPool.get(color);
			if (circlesColorStack == null)
			{
				circlesColorStack = new Stack<MeshAnimator>();
				myCirclesPool.set(color, circlesColorStack);
			}
			return circlesColorStack;
		}

		private static Str getCirclesResourceName(Str color)
		{
			if (color == SystemStrings.str_red)
			{
				return str_resourceRed;
			}
			if (color == SystemStrings.str_blue)
			{
				return str_resourceBlue;
			}
			return str_resourceGreen;
		}
		
		private static Str getColorByCircleName(string name)
		{
			switch (name)
			{
				case "circle_red":
					return SystemStrings.str_red;
				case "circle_blue":
					return SystemStrings.str_blue;
				case "circle_green":
					return SystemStrings.str_green;
			}
			// Names outside the three cases yield Str.Empty, so such circles go to the Str.Empty
			// stack.
			return Str.Empty;
		}
	}
}
