/*
 * Holds static tutorial state: a fog screen window on the SystemTop layer that blocks key presses,
 * a list of highlighted objects, one arrow and one balloon. openFogScreen closes any previous
 * screen first, and addObject needs an open screen because it registers the object with the
 * window's dispatcher pump, undarkens it and may start a pulse tween. removeObject and
 * removeAllObjects undo that and darken the objects again, except when closing. closeFogScreen
 * unblocks keys, clears objects, arrow and balloon, and destroys the window.
 */
using System.Collections.Generic;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.logic;
using ni.ui;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using Tweening;
using Editor;
using EditorEvents;

namespace ni.game.tutorial
{
	public class TutorialOpenFogScreenEvent : AbstractEvent
	{
	}

	public static class TutorialManager
	{
		private static BaseObject myArrow = null;
		private static BaseObject myBalloon = null;

		private static UIWindowBaseObject myTutorialWindow = null;
		private static readonly List<BaseObject> myObjects = new List<BaseObject>();
		private static readonly List<ForwardingEntity> myEntities = new List<ForwardingEntity>();
		public static bool isDarkenMode = false;
		
		private static readonly Str str_tutorial_brightness_effect = Str.create("tutorial_brightness_effect");
		
		public static void openFogScreen()
		{
			// Closing first keeps at most one fog screen window alive.
			closeFogScreen();
			GameContext.windowManager.blockKeyPressed(true);
			
			myTutorialWindow = BaseObject.createObject<UIWindowBaseObject>(null, true);
			myTutorialWindow.name = "TutorialFogScreen";
			GameContext.windowManager.addWindow(myTutorialWindow, WindowType.SystemTop);
			
			GameContext.eventRouter.fireEvent(new TutorialOpenFogScreenEvent());
		}

		public static BaseObject getArrow()
		{
			return myArrow;
		}
		
		public static bool isFogScreenOpened()
		{
			return myTutorialWindow != null;
		}

		public static void addArrow(BaseObject bo)
		{
			// A new arrow destroys the previous one, so only one exists at a time.
			removeArrow();
			myArrow = bo;
		}

		public static void removeArrow()
		{
			if (myArrow != null)
			{
				BaseObject.destroy(myArrow, 0);
				myArrow = null;
			}
		}

		public static void addBalloon(BaseObject bo)
		{
			removeBalloon();
			myBalloon = bo;
		}

		public static void removeBalloon()
		{
			if (myBalloon != null)
			{
				myBalloon.destroy();
				myBalloon = null;
			}
		}

		/// <summary>
		/// Returns the live list, not a copy.
		/// </summary>
		public static List<BaseObject> getObjects()
		{
			return myObjects;
		}

		public static List<ForwardingEntity> getEntities()
		{
			return myEntities;
		}

		public static void setDarkenHSBA(ForwardingEntity entity)
		{
			ObjectTransform _entityHSB = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
			_entityHSB.GetBaseObject().setDarken(true);
		}

		/// <summary>
		/// Missing transform or base object returns before anything is registered; objects without
		/// a renderer are registered but get no undarkening or tween.
		/// </summary>
		public static void addObject(ForwardingEntity entity, bool allowTween = true)
		{
			ObjectTransform _entityHSB = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
			if (_entityHSB == null)
			{
				return;
			}

			BaseObject _bo = _entityHSB.GetBaseObject();
			if (_bo == null)
			{
				return;
			}

			myObjects.Add(_bo);
			myEntities.Add(entity);
			
			// Fails if no fog screen is open, since the window is used without a null check.
			myTutorialWindow.addToDispatcherPump(_bo);

			TextObjectTMP _textObject = _bo as TextObjectTMP;
			if (_textObject != null)
			{
				_textObject.darkenText(false);
			}

			if (_bo.rendererHolder == null)
			{
				return;
			}
			_bo.setDarken(false);

			if (!allowTween)
			{
				return;
			}

			TweenController _etBrightness = entity.GetComponent<TweenController>(TweenController.index);
			if (_etBrightness == null)
			{
				return;
			}

			// The pulse tween is stored on the entity's TweenController under a fixed name; an
			// existing one is removed, rewound and re-added rather than built again.
			ITweener _tween = _etBrightness.FindTween(str_tutorial_brightness_effect);
			if (_tween == null)
			{
				_tween = TweenFactory.BuildEffectPulseSequence(_bo, false);
				_etBrightness.AddTween(str_tutorial_brightness_effect, _tween);
			}
			else
			{
				TweenManager.removeTween(_tween);
				_tween.Rewind();
			}
			TweenManager.addTween(_tween);
		}

		/// <summary>
		/// A null entity is ignored; text objects are darkened through darkenText, others through
		/// setDarken.
		/// </summary>
		public static void removeObject(ForwardingEntity entity)
		{
			if (entity != null)
			{
				ObjectTransform _entityHSB = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
				if (_entityHSB != null)
				{
					TextObjectTMP _textObject = _entityHSB.GetBaseObject() as TextObjectTMP;
					if (_textObject != null)
					{
						_textObject.darkenText();
					}
					else
					{
						setDarkenHSBA(entity);
					}
					
					myObjects.Remove(_entityHSB.GetBaseObject());
					myTutorialWindow.removeFromDispatcherPump(_entityHSB.GetBaseObject());
					
					TweenController _etBrightness = entity.GetComponent<TweenController>(TweenController.index);
					if (_etBrightness != null)
					{
						_etBrightness.destroyTween(str_tutorial_brightness_effect);
					}
				}
				myEntities.Remove(entity);
			}
		}

		/// <summary>
		/// closing set to true skips re-darkening entities, as closeFogScreen does before
		/// destroying the window.
		/// </summary>
		public static void removeAllObjects(bool closing = false)
		{
			for (int i = 0; i < myObjects.Count; ++i)
			{
				BaseObject _bo = myObjects[i];
				myTutorialWindow.removeFromDispatcherPump(_bo);
			}
			myObjects.Clear();

			for (int i = 0; i < myEntities.Count; ++i)
			{
				ForwardingEntity _entity = myEntities[i];
				ObjectTransform _entityHSB = _entity.GetComponent<ObjectTransform>(ObjectTransform.index);
				
				if (_entityHSB != null)
				{
					if (!closing)
					{
						setDarkenHSBA(_entity);
					}
					
					myTutorialWindow.removeFromDispatcherPump(_entityHSB.GetBaseObject());
					
					TweenController _etBrightness = _entity.GetComponent<TweenController>(TweenController.index);
					if (_etBrightness != null)
					{
						_etBrightness.destroyTween(str_tutorial_brightness_effect);
					}
				}
			}
			myEntities.Clear();
			
			removeArrow();
			removeBalloon();
		}

		public static void closeFogScreen()
		{
			GameContext.windowManager.blockKeyPressed(false);
			// Runs before the window is destroyed because removing objects uses the window's
			// dispatcher pump.
			removeAllObjects(true);
			
			if (myTutorialWindow != null)
			{
				GameContext.windowManager.removeWindow(myTutorialWindow);
				myTutorialWindow.destroy();
				myTutorialWindow = null;
			}
		}

		public static bool isTutorialActive()
		{
			// Active when the logic variable converts to an integer above 0.
			return TypeConvert.asInt(GameContext.logicManager.getVariableValue(SystemStrings.str_IsTutorialActive)) > 0;
		}
	}
}
