/*
 * Represents one level as a scene object. Deserializing it clears its children and rebuilds the
 * grid ground layer through prepareStructure. It then loads the level's triggers, strings and
 * start values from the game data model and derives the star time thresholds. Triggers start
 * listening at load and stop when the object is destroyed. Weather particles, the darkness plane
 * and lightning all attach to GridgroundLayer, and lightning keeps rescheduling itself while the
 * rain object is alive. Static helpers keep the last level created by createLevelObject and step
 * between level files named by a three-digit number.
 */
using System;
using System.Collections.Generic;
using ni.core;
using ni.events;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using ni.utils.calc;
using ni.animation;
using ni.utils.math;
using ni.utils.collection;
using ni.game.based;
using ni.animation.mesh;
using ni.utils.mesh;
using ni.game.gameresources;
using ni.game.gameresources.events;
using ni.utils.material;
using UnityEngine;
using ni.game.achievements;
using ni.game.logic;
using ni.game.tutorial;
using ni.ui;
using Tweening;
using Collections;
using EditorEvents;
using EditorEvents2;
using Editor;
using App;
using Audio;
using CameraEffects;

namespace ni.game.based
{
	public class LevelObject : SceneBaseObject
	{
		/// <summary>
		/// Level number used as the key into the data model. It stays 0 until setLevelNum is
		/// called, which rejects values of 0 or below, and getWindowName treats 0 as having no
		/// number.
		/// </summary>
		private int myLevelNum;
		protected Str myLevelName;
		/// <summary>
		/// Holds the seconds from the start values (default 60) times 1000 times
		/// GameSettings.ThreeStarsLevelTimeMul. The two-star, one-star and max times are all
		/// multiples of this value.
		/// </summary>
		private float myLevel3StarsTimeInMilliseconds;
		private bool myCompleted;

		public ParticlesObject myWeatherObject;
		private BaseObject myDarknessObject;
		private List<Trigger> myTriggers;
		protected KeyValueMap<Str, Str> myLevelStrings;

		private LevelData myStartValues;
		private JsonSerializer mySerializer;

		private AudioSource myRainSound;

		/// <summary>
		/// GridgroundLayer is placed at z = -myScaleForZ, so the default value puts it at z = -0.2.
		/// </summary>
		private float myScaleForZ = 0.2f;

		private ParticlesObject myAutoLightning;
		/// <summary>
		/// Holds the pending lightning job. It is replaced each time the job reschedules itself, so
		/// stopLightning cancels whichever run is currently waiting.
		/// </summary>
		private ScheduledJob lightningJob;

		/// <summary>
		/// When false, the pause listener in onLoaded never opens the pause menu.
		/// </summary>
		protected virtual bool openPauseOnFocusLost => true;
		public LevelData startValues => myStartValues;

		public static readonly Str str_blackPixelPath = Str.create("sysblackpixel");
		public static readonly Str str_whitePixelPath = Str.create("syswhitepixel");

		public List<Trigger> getTriggers()
		{
			return myTriggers;
		}

		public void setScaleForZ(float scaleForZ)
		{
			myScaleForZ = scaleForZ;
			// Moves the existing layer right away. prepareStructure and _unSerializeImpl apply the
			// same formula again, so the value also holds after a rebuild.
			GridgroundLayer.TransformDataComponent.SetPosition(new Vector3(0, 0, -1 * myScaleForZ));
		}

		public void setCompleted(bool isCompleted)
		{
			myCompleted = isCompleted;
		}

		public bool isCompleted()
		{
			return myCompleted;
		}

		public virtual void setReadyToStart(bool value)
		{

		}

		/// <summary>
		/// The base returns false, so the focus-loss check in onLoaded never opens the pause menu
		/// unless a subclass overrides this.
		/// </summary>
		public virtual bool isReadyToStart()
		{
			return false;
		}

		public virtual bool isPauseListenerAlive()
		{
			return true;
		}

		public override void serialize(JsonSerializer serializer)
		{
			// The name is written before the base fields; _unSerializeImpl reads it back under the
			// same key.
			serializer.add("levelName", myLevelName);
			base.serialize(serializer);
		}

		public VariablesList getStartValues()
		{
			return myStartValues;
		}

		public virtual Str getLevelString(Str levelString)
		{
			// Returns Str.Empty both when no strings map was loaded and when the key is missing,
			// so callers cannot tell these cases apart.
			if (myLevelStrings != null && myLevelStrings.containsKey(levelString))
			{
				return myLevelStrings.get(levelString);
			}
			return Str.Empty;
		}

		public void setLevelString(Str levelString, Str value)
		{
			// Does nothing until _unSerializeImpl has loaded the map; no map is created on demand.
			if (myLevelStrings != null)
			{
				myLevelStrings.set(levelString, value);
			}
		}

		public int getLevelNum()
		{
			return myLevelNum;
		}

		public void setLevelNum(int num)
		{
			// Keeps 0 meaning "no number". For example, setLevelNum(0) throws a ParseException
			// instead of storing the value.
			if (num <= 0) throw new ParseException("Trying to set zero or negative level num: " + num);
			myLevelNum = num;
		}

		public override Str getWindowName()
		{
			// Level 5 is shown as "5"; only a level without a number falls back to its name.
			if (myLevelNum != 0)
			{
				return Str.create(myLevelNum.ToString());
			}
			return myLevelName;
		}

		public Str getLevelName()
		{
			return myLevelName;
		}

		public void setLevelName(Str levelName)
		{
			myLevelName = levelName;
		}

		public float getLevelMaxTime()
		{
			// Uses the same sum as getLevel1StarsTime. For example, with both ratios at 0.5 and a
			// three-star time of 60000, the result is 2 × 60000 = 120000.
			return (GameSettings.TwoStarsTimeRatio() +
			        GameSettings.OneStarTimeRatio + 1) * getLevel3StarsTime();
		}

		public virtual float getLevel3StarsTime()
		{
			return myLevel3StarsTimeInMilliseconds;
		}

		public float getLevel2StarsTime()
		{
			// For example, with a two-star ratio of 0.5 and a three-star time of 60000, the result
			// is 1.5 × 60000 = 90000.
			return (GameSettings.TwoStarsTimeRatio() + 1) * getLevel3StarsTime();
		}

		public float getLevel1StarsTime()
		{
			return (GameSettings.OneStarTimeRatio +
			        GameSettings.TwoStarsTimeRatio() + 1) * getLevel3StarsTime();
		}

		public JsonSerializer getSerializer()
		{
			return mySerializer;
		}

		protected override void onSetActive(bool isActive)
		{
			base.onSetActive(isActive);
			// The event is fired after the base has applied the new active state.
			GameContext.eventRouter.fireEvent(new LevelSetActiveEvent(this, isActive));
		}

		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			// The serializer is kept so getSerializer can return it after loading.
			mySerializer = serializer;
			myLevelName = serializer.getStr("levelName");
			// With no saved name, the level number becomes the name. At this point that number is
			// whatever setLevelNum stored before deserializing, or 0 if it was never called.
			if (Str.isNullOrEmpty(myLevelName))
			{
				myLevelName = Str.create(myLevelNum.ToString());
			}

			// Children are destroyed from the last index down, because each immediate destroy
			// removes a child and shifts the indices of the ones after it.
			for (int i = transform.childCount - 1; i >= 0; i--)
			{
				GameObject.DestroyImmediate(transform.GetChild(i).gameObject);
			}

			// GridgroundLayer must exist before base deserialization and before it is repositioned
			// further down.
			prepareStructure(serializer);

			// Passes false so that onCreated runs only after the triggers, strings and start
			// values below are loaded.
			base._unSerializeImpl(serializer, false);

			DataModel dataModel = GameContext.getApp().getGameDataModel();
			myTriggers = dataModel.getLevelTriggers(myLevelNum);

			if (myTriggers != null)
			{
				for (int i = 0; i < myTriggers.Count; i++)
				{
					myTriggers[i].startListen();
				}

				// This handler stops exactly the trigger list that was started just above.
				addDestroyHandler(() =>
				{
					for (int i = 0; i < myTriggers.Count; i++)
					{
						myTriggers[i].stopListen();
					}
				});
			}
			else
			{
				// An empty list means getTriggers does not return null once deserialization has
				// run.
				myTriggers = new List<Trigger>();
			}

			myLevelStrings = dataModel.getLevelStrings(myLevelNum);

			myStartValues = dataModel.getLevelData(myLevelNum);

			int time3StarsLevelInSeconds = 60;

			if (myStartValues != null)
			{
				// Each start variable lowers the achievement counter by its value and also fires a
				// ResourceSetEvent, with the value converted to float in both places.
				myStartValues.forEach(variable =>
				{
					AchieveManager.reduceAchieveCounter(variable.getName(), TypeConvert.asFloat(variable.getValue()));
					GameContext.eventRouter.fireEvent(new ResourceSetEvent(variable.getName(),
						TypeConvert.asFloat(variable.getValue())));
				});
				time3StarsLevelInSeconds = myStartValues.ThreeStarsLevelTime;
			}

			// For example, 60 seconds becomes 60000. The logic variable receives this unscaled
			// value, while the field below is also multiplied by ThreeStarsLevelTimeMul.
			int time3StarsLevelInMilliseconds = time3StarsLevelInSeconds * 1000;
			GameContext.logicManager.getVariable(LogicHelper.str_3stars_level_time)
				.setValue(time3StarsLevelInMilliseconds);

			myLevel3StarsTimeInMilliseconds = TypeConvert.asFloat(time3StarsLevelInMilliseconds);
			myLevel3StarsTimeInMilliseconds *= GameSettings.ThreeStarsLevelTimeMul;
			GridgroundLayer.TransformDataComponent.SetPosition(new Vector3(0, 0, -1 * myScaleForZ));


			if (callOnCreate)
			{
				onCreated();
			}

			// Weather is built last, after onCreated has run.
			createWeatherEffects();
		}

		public void setupRainWeather()
		{
			// The rain sound is looped, and the handle is kept so stopWeatherObject can stop it.
			myRainSound = GameContext.audioManager.playSound("rain", true, 0);

			myWeatherObject = ParticlesEffects.rain(
				Str.create(myStartValues.WeatherAnimator),
				Str.create(myStartValues.WeatherSequence),
				myStartValues.WeatherStartSizeX,
				myStartValues.WeatherStartSizeY,
				myStartValues.WeatherParticleAngle + myStartValues.WeatherAngle,
				myStartValues.WeatherIntensity,
				myStartValues.WeatherSpeed);

			myWeatherObject.TransformDataComponent.AutoUpdate = false;
			GridgroundLayer.addChild(myWeatherObject);
			// Rain uses a fixed local position under the grid ground layer, at y 14 and z -150;
			// snow uses y 6.
			myWeatherObject.transform.localPosition = new Vector3(0, 14, -150);
			myWeatherObject.transform.eulerAngles = new Vector3(90, 0, 0);

			// Tilts the emitter. A WeatherAngle of -20 gives Euler (70, 90, 90), +20 gives (70,
			// 270, 270), and 0 keeps (90, 0, 0).
			if (myStartValues.WeatherAngle < 0)
			{
				myWeatherObject.transform.eulerAngles = new Vector3(90 + myStartValues.WeatherAngle, 90, 90);
			}
			else if (myStartValues.WeatherAngle > 0)
			{
				myWeatherObject.transform.eulerAngles = new Vector3(90 - myStartValues.WeatherAngle, 270, 270);
			}

			if (myStartValues.IsLightning)
			{
				createLightningEffectJob(myWeatherObject);
			}
		}

		public void setupSnowWeather()
		{
			myWeatherObject = ParticlesEffects.snow(
				Str.create(myStartValues.WeatherAnimator),
				Str.create(myStartValues.WeatherSequence),
				myStartValues.WeatherStartSizeX,
				myStartValues.WeatherStartSizeY,
				myStartValues.WeatherParticleAngle + myStartValues.WeatherAngle,
				myStartValues.WeatherIntensity,
				myStartValues.WeatherSpeed);

			myWeatherObject.TransformDataComponent.AutoUpdate = false;
			GridgroundLayer.addChild(myWeatherObject);
			// Snow sits lower than rain, at y 6; the tilt rule below matches the one used for
			// rain.
			myWeatherObject.transform.localPosition = new Vector3(0, 6, -150);
			myWeatherObject.transform.eulerAngles = new Vector3(90, 0, 0);

			if (myStartValues.WeatherAngle < 0)
			{
				myWeatherObject.transform.eulerAngles = new Vector3(90 + myStartValues.WeatherAngle, 90, 90);
			}
			else if (myStartValues.WeatherAngle > 0)
			{
				myWeatherObject.transform.eulerAngles = new Vector3(90 - myStartValues.WeatherAngle, 270, 270);
			}

			if (myStartValues.IsLightning)
			{
				createLightningEffectJob(myWeatherObject);
			}
		}

		public void createWeatherEffects()
		{
			// No effects are built in editor mode or when the level has no start values.
			if (GameContext.isEditorMode()) return;
			if (myStartValues == null) return;
			if (myWeatherObject != null)
			{
				// The previous weather object is destroyed first, so repeated calls do not stack
				// emitters.
				myWeatherObject.destroy();
			}

			// Both the animator and sequence names must be non-empty. A Weather value other than
			// "rain" or "snow" creates no particles, but darkness is still applied below.
			if (!string.IsNullOrEmpty(myStartValues.WeatherAnimator) &&
			    !string.IsNullOrEmpty(myStartValues.WeatherSequence))
			{
				if (myStartValues.Weather == "rain")
				{
					setupRainWeather();
				}
				else if (myStartValues.Weather == "snow")
				{
					setupSnowWeather();
				}
			}

			if (myStartValues.IsDarkness)
			{
				createDarknessEffect(myStartValues.DarknessAlpha);
			}
		}


		/// <summary>
		/// Changes only the w component of _HSLAAdjust on the plane's shared material. Nothing
		/// happens before createDarknessEffect has run.
		/// </summary>
		public void setDarknessAlpha(float darknessAlpha = 0f)
		{
			if (myDarknessObject != null)
			{
				var meshRenderer = myDarknessObject.GetComponent<MeshRenderer>();
				if (meshRenderer.sharedMaterial != null)
				{
					meshRenderer.sharedMaterial.SetVector("_HSLAAdjust", new Vector4(0, 0, 0, darknessAlpha));
				}
			}
		}

		public void stopWeather()
		{
			stopWeatherObject();
			stopLightning();
		}

		public void stopWeatherObject()
		{
			if (myWeatherObject != null)
			{
				// Turns looping off instead of destroying the object, and stops the rain sound if
				// one was started.
				myWeatherObject.loop = false;
			}

			if (myRainSound != null)
			{
				myRainSound.Stop();
			}
		}

		public void stopLightning()
		{
			// Each lightning run schedules the next one, so cancelling the pending job ends the
			// whole chain.
			GameContext.gameplayProcessor.Cancel(lightningJob);
		}

		private void createDarknessEffect(float darknessAlpha)
		{
			int screenWidth = Screen.width;
			int screenHeight = Screen.height;

			myDarknessObject = createObject<BaseObject>();

			// The world point of the screen's far corner gives the plane's width and height.
			Vector3 convertedCameraResolution = GameContext.getCamera()
				.ScreenToWorldPoint(new Vector3(screenWidth, screenHeight));

			MeshUtils.createPlaneMesh(myDarknessObject,
				convertedCameraResolution.x,
				convertedCameraResolution.y);

			var meshRenderer = myDarknessObject.GetComponent<MeshRenderer>();
			if (meshRenderer.sharedMaterial != null)
			{
				// The material already on the renderer is freed before the fog material replaces
				// it.
				MaterialUtils.freeMaterial(meshRenderer.sharedMaterial);
			}

			meshRenderer.sharedMaterial = MaterialUtils.allocMaterialHSBA("FogShaderMaterial");
			var tex = GameContext.resourceManager.GetResource<Texture>(ni.game.logic.SystemStrings.str_blackPixelPath);
			meshRenderer.sharedMaterial.mainTexture = tex.GetObject();
			meshRenderer.sharedMaterial.SetVector("_HSLAAdjust", new Vector4(0, 0, 0, darknessAlpha));

			myDarknessObject.name = "darkness";
			myDarknessObject.TransformDataComponent.AutoUpdate = false;
			GridgroundLayer.addChild(myDarknessObject);

			// Sits at z -150, the same depth as the weather particles.
			myDarknessObject.transform.localPosition = new Vector3(0, 0, -150);
		}

		void createLightningEffectJob(ParticlesObject rain)
		{
			// The delay comes from NIMathUtils.randomNormal with bounds 20000 and 30000, and is
			// drawn again on each reschedule.
			lightningJob = GameContext.gameplayProcessor.Schedule(
				NIMathUtils.randomNormal(20000, 30000),
				() =>
				{
					GameContext.audioManager.playSound("lighting", false, 0);

					// The lightning particle object is created on the first strike only and reused
					// after that.
					if (myAutoLightning == null)
					{
						myAutoLightning =
						ParticlesEffects.autoLightning(Str.create("partsnow"),
							Str.create("idle0"));

						GridgroundLayer.addChild(myAutoLightning);
					}

					myAutoLightning.transform.localRotation =
						Quaternion.Euler(-90, 0, 0);

					myAutoLightning.transform.localPosition =
						new Vector3(
							NIMathUtils.randomNormal(-6, 6),
							9, -150);

					float angle = NIMathUtils.randomNormal(-45, 45);

					// Uses the same tilt rule as the weather. An angle of exactly 0 keeps the
					// Euler(-90, 0, 0) rotation set just above.
					if (angle < 0)
					{
						myAutoLightning.transform.eulerAngles = new Vector3(-90 + angle, 90, 90);
					}
					else if (angle > 0)
					{
						myAutoLightning.transform.eulerAngles = new Vector3(-90 - angle, 270, 270);
					}

					myAutoLightning.play();

					// The screen flash plays and a new strike is scheduled only while the rain
					// object is alive; otherwise the chain stops here.
					if (rain.isAlive())
					{
						pixelEffect(rain.getEntity());
						createLightningEffectJob(rain);
					}
				}, "lightning", false);
		}

		void cameraEffect(ParticlesObject rain)
		{
			// Four linear tweens move the camera's lightness from 0.75 to -0.25, up to 0.9, down
			// to -0.5 and back to 0, with durations adding up to 0.9.
			var tween0 = createCameraLightnessTween(0.25f, 0.75f, -0.25f);
			var tween1 = createCameraLightnessTween(0.20f, -0.25f, 0.9f);
			var tween2 = createCameraLightnessTween(0.25f, 0.9f, -0.5f);
			var tween3 = createCameraLightnessTween(0.20f, -0.5f, 0f);

			var tweenGroup = new TweenGroup(false);

			tweenGroup.add(tween0);
			tweenGroup.add(tween1);
			tweenGroup.add(tween2);
			tweenGroup.add(tween3);

			rain.getEntity().GetComponent<TweenController>(TweenController.index)
				.AddTween(Str.create("lightning"), tweenGroup);

			TweenManager.addTween(tweenGroup);

			if (!GameContext.isEditorMode())
			{
				// This handler is added after the tweens and removes the camera's HsbaEffect. It
				// is not added in editor mode.
				tweenGroup.add(new VoidHandler(() =>
				{
					var proc = GameContext.getCamera().GetComponent<HsbaEffect>();
					if (proc != null)
					{
						proc.destroy();
					}
				}));
			}
		}

		void pixelEffect(ForwardingEntity entity)
		{
			// Builds two full-screen quads: the black one starts opaque and the white one starts
			// transparent.
			var blackscreen = (MeshAnimator)AnimatorRegistry.createFromResource(str_blackPixelPath);
			blackscreen.setSequence(0, SequenceSwitchType.Normal);
			blackscreen.TransformDataComponent.SetScale(2560f, 1080f);
			blackscreen.TransformDataComponent.SetPosition(12.8f, 5.4f);
			blackscreen.TransformDataComponent.ApplyTransform();
			var blackHolder = blackscreen.rendererHolder;

			var whitescreen = (MeshAnimator)AnimatorRegistry.createFromResource(str_whitePixelPath);
			whitescreen.setSequence(0, SequenceSwitchType.Normal);
			whitescreen.TransformDataComponent.SetScale(2560f, 1080f);
			whitescreen.TransformDataComponent.SetPosition(12.8f, 5.4f);
			whitescreen.TransformDataComponent.ApplyTransform();
			var whiteHolder = whitescreen.rendererHolder;

			blackHolder.setAlpha(1f);
			blackHolder.IsBlending = true;
			// The black quad uses the blend factors One and OneMinusSrcAlpha.
			blackHolder.SrcMode = (int)UnityEngine.Rendering.BlendMode.One;
			blackHolder.DstMode = (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
			blackHolder.updateShader();

			whiteHolder.setAlpha(0f);
			whiteHolder.IsBlending = true;
			whiteHolder.updateShader();

			// The alpha values run as follows: white 0.15→0, black 1→0.88→1, white 0→0.18→0, then
			// black 1→0.76→1.
			var tween0 = createLightnessTween(0.25f, 0.15f, 0f, whiteHolder);

			var tween1 = createLightnessTween(1 / 16f, 1f, 0.88f, blackHolder);
			var tween2 = createLightnessTween(1 / 23f, 0.88f, 1f, blackHolder);
			var tween3 = createLightnessTween(0.15652174f, 0f, 0.18f, whiteHolder);
			var tween4 = createLightnessTween(1 / 11.2f, 0.18f, 0f, whiteHolder);
			var tween5 = createLightnessTween(0.16071428f, 1f, 0.76f, blackHolder);
			var tween6 = createLightnessTween(0.20f, 0.76f, 1f, blackHolder);

			var tweenGroup = new TweenGroup(false);

			tweenGroup.add(tween0);

			tweenGroup.add(tween1);
			tweenGroup.add(tween2);
			tweenGroup.add(tween3);
			tweenGroup.add(tween4);
			tweenGroup.add(tween5);
			tweenGroup.add(tween6);

			entity.GetComponent<TweenController>(TweenController.index)
				.AddTween(Str.create("lightning"), tweenGroup);

			TweenManager.addTween(tweenGroup);

			if (!GameContext.isEditorMode())
			{
				// Once the tweens are added, this handler destroys both quads. In editor mode the
				// quads are left in place.
				tweenGroup.add(new VoidHandler(() =>
				{
					blackscreen.destroy();
					whitescreen.destroy();
				}));
			}
		}

		ITweener createLightnessTween(float duration, float startValue, float finishValue, RendererHolder rh)
		{
			// On each step the interpolated value becomes the holder's alpha, and its shader is
			// updated.
			return new FloatTween(duration, startValue, finishValue, EaseFunctions2.Linear, (object value) =>
			{
				float val = (float)value;
				rh.setAlpha(val);
				rh.updateShader();
			}, false);
		}

		ITweener createCameraLightnessTween(float duration, float startValue, float finishValue)
		{
			return new FloatTween(duration, startValue, finishValue, EaseFunctions2.Linear, (object value) =>
			{
				float val = (float)value;
				// The effect is added on the first step if it is missing. Only the third component
				// of _HSLAAdjust is replaced; the other three are kept.
				var proc = ComponentUtils.getOrCreateComponent<HsbaEffect>(GameContext.getCamera());
				Vector4 oldAdjust = proc._HSLAAdjust;
				proc._HSLAAdjust = new Vector4(oldAdjust.x, oldAdjust.y,
					val,
					oldAdjust.w);
				proc.updateShader();
			}, false);
		}

		protected virtual void prepareStructure(JsonSerializer serializer)
		{
			// The base structure is only the grid ground layer, placed at the current z offset.
			GridgroundLayer = createObject<DisplayObject>();
			GridgroundLayer.name = "gridground";
			addChild(GridgroundLayer);
			GridgroundLayer.TransformDataComponent.SetPosition(new Vector3(0, 0, -1 * myScaleForZ));
		}

		public virtual void onLoaded()
		{
			listenEvents((GameplayPauseEvent evt) =>
			{
				if (GameContext.isEditorMode()) return;

				// Only pauses caused by application focus or application pause are handled. The
				// menu opens only for an unfinished level, with no tutorial active, that reports
				// it is ready to start.
				if (GameTime.IsPausedByApplicationFocus() || GameTime.IsPausedByApplicationPause())
				{
					if (!isCompleted() && !TutorialManager.isTutorialActive() && isReadyToStart()
					    && openPauseOnFocusLost)
					{
						GameContext.getApp().openPauseMenu();
					}
				}
			});
		}

		public void setStartValue(Str key, IComparable value)
		{
			if (myStartValues == null)
			{
				// Start values are created lazily, using the current three-star time cast to int.
				// Before deserialization that time is 0.
				myStartValues = new LevelData((int)myLevel3StarsTimeInMilliseconds);
			}

			myStartValues.addVariable(new Variable(key, value));
		}

		public IComparable getStartValue(Str key)
		{
			if (myStartValues == null)
			{
				myStartValues = new LevelData((int)myLevel3StarsTimeInMilliseconds);
			}

			return myStartValues.getVariableValue(key);
		}

		/// <summary>
		/// Set only by createLevelObject; getLevelObject returns null until that method has been
		/// called.
		/// </summary>
		private static LevelObject levelObject = null;

		public static LevelObject getLevelObject()
		{
			if (levelObject != null)
			{
				return levelObject;
			}

			return null;
		}

		public virtual LevelInfoPopup createLevelInfoPopup()
		{
			return createObject<LevelInfoPopup>();
		}


		public static LevelObject createLevelObject(Type levelObjectType)
		{
			levelObject = createObject<LevelObject>(levelObjectType, false);
			levelObject.name = "LevelObjects";

			return levelObject;
		}

		public static int getNextLevelNumber(int levelNum)
		{
			// For example, level 7 checks "Data/Levels/level008". If that file is missing, the
			// count wraps around to 1.
			levelNum += 1;
			bool res = JsonSerializer.exists(
				Str.create("Data/Levels/level" + levelNum.ToString("D3")));

			if (!res)
			{
				return 1;
			}

			return levelNum;
		}

		public static int getPrevLevelNumber(int levelNum)
		{
			levelNum -= 1;
			// Asking for level 1 checks level000. If the file is missing, the loop counts up from
			// level001 to the first gap and returns the last level that exists. For example,
			// level001 to level012 give 12, and no files at all give 0.
			bool res = JsonSerializer.exists("Data/Levels/level" + levelNum.ToString("D3"));

			if (!res)
			{
				levelNum = 1;
				while (JsonSerializer.exists("Data/Levels/level" + levelNum.ToString("D3")))
				{
					levelNum++;
				}

				levelNum--;
			}

			return levelNum;
		}
	}
}
