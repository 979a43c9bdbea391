/*
 * Sets up the rescue-team game on top of BaseBootManager and then reacts to its events. At startup
 * it registers feature and action factories, a click-condition hook, frame-rate settings and the
 * AI. It then queues loading jobs that create the default players, build the game logic (window
 * factories, persistent popups, screen borders, the fireworks rocket, event listeners and per-role
 * speed handlers) and set the quality level. After that, routed events drive it: ActionEvent
 * strings move between menus, maps and levels, and a "levelCompleted" trigger schedules
 * completeLevel, which writes stars, shop points and found items to the profile and shows the win
 * popup after a delay. Static fields such as the main UI window, the border holder and the rocket
 * are shared with static helpers like startFireworks, so initGameLogic has to run before those
 * helpers are used.
 */
using System.Collections.Generic;
using ni.utils.math;
using UnityEngine;
using ni.ui;
using ni.utils.str;
using ni.utils.debug;
using ni.utils;
using ni.utils.calc;
using ni.core;
using ni.events;
using ni.manuscript;
using ni.game.based;
using ni.game.logic;
using ni.game.logic.features;
using ni.game.logic.actions;
using ni.game.achievements;
using ni.game.logic.craft;
using ni.game.gameresources.events;
using ni.animation;
using ni.animation.mesh;
using ni.game.briefings;
using ni.utils.mesh;
using ni.camera;
using ni.utils.material;
using ni.game.tutorial;
using ni.game.logic.workqueue;

using Tweening;
using Editor;
using EditorEvents;
using EditorEvents2;
using Audio;
using Collections;

using rescueteam.logic.actions;
using rescueteam.logic.features;
using rescueteam.logic;
using rescueteam.manuscript;
using rescueteam.ai;
using rescueteam.ui;
using rescueteam.ui.extra;


namespace rescueteam {
	
	
	/// <summary>
	/// The popup and window fields stay null until the initGameLogic loading job opens them. Each
	/// is opened once, hidden, and shown again later on demand instead of being reopened.
	/// </summary>
	public class RescueTeamBootManager : BaseBootManager {
		
		
		/// <summary>
		/// Created inactive in initGameLogic and parented under this manager. showUI uses it
		/// without a null check, so showUI must not run before initGameLogic; toggleShowUI does
		/// check for null.
		/// </summary>
		public static LevelMainUIWindow myLevelMainUIWindow;
		
		/// <summary>
		/// Parent of the four outer border pieces, so setOuterBordersVisible can hide or show all
		/// of them with one setActive call.
		/// </summary>
		private static BaseObject myScreenBordersHolder;


		/// <summary>
		/// Opened hidden in initGameLogic. The delayed job in completeLevel calls initialize on it
		/// before showing it at the end of each level.
		/// </summary>
		public LevelWinPopup myLevelWinPopup;
		
		/// <summary>
		/// Which window asset it uses depends on the collectors edition and level-guide settings.
		/// While it is null, isCanOpenPauseMenu refuses to open the pause menu.
		/// </summary>
		RescueTeamPauseWindow myPauseWindow;
		
		/// <summary>
		/// Non-modal achievement tooltip. While it is active it blocks the pause menu, which is why
		/// the PAUSE_GAME action cancels it before calling openPauseMenu.
		/// </summary>
		AchieveFoundWindow myAchieveFoundTooltip;

		/// <summary>
		/// Like the collectible and certificate windows below, it blocks the pause menu while it is
		/// active.
		/// </summary>
		CraftCompleteWindow myCraftCompleteWindow;

		CollectibleFoundWindow myCollectibleFoundWindow;

		CertificateFoundWindow myCertificateFoundWindow;

		/// <summary>
		/// Opened and hidden like the other found-windows, but isCanOpenPauseMenu does not check
		/// it.
		/// </summary>
		CriminalTagsFoundWindow myCriminalTagsFoundWindow;

		/// <summary>
		/// Left and right side borders. Both are built from the same animation, and the right one
		/// is mirrored through a negative X scale.
		/// </summary>
		MeshAnimator myScreenBorderObjectLeft;
		MeshAnimator myScreenBorderObjectRight;
		/// <summary>
		/// Width of the left border at scale 1, measured once in createOuterBorders.
		/// updateOuterBordersSizeAndPosition divides the current free screen width by it to get the
		/// stretch factor.
		/// </summary>
		float myScreenBorderObjectOriginalWidth;

		/// <summary>
		/// Static so the static fireworks helpers can reach it. The null check in initGameLogic
		/// means the rocket is built only once, even if that method runs again.
		/// </summary>
		static PrefabObject myRocket;
		static ParticleSystem myRocketParticleSystem;
		
		
		/// <summary>
		/// Pause window variants. initGameLogic picks one from the edition and level-guide
		/// settings.
		/// </summary>
		private static readonly Str str_DataWindows_PauseGameBoxCollector = Str.create("Data/Windows/PauseGameBoxCollector");
		private static readonly Str str_DataWindows_PauseGameBoxStandard = Str.create("Data/Windows/PauseGameBoxStandard");
		
		/// <summary>
		/// Window resource paths handed to the window manager. Several of them also serve as keys
		/// for registered window factories, or are stored in the profile.
		/// </summary>
		private static readonly Str str_DataWindows_options = Str.create("Data/Windows/options");
		private static readonly Str str_DataWindows_achieves = Str.create("Data/Windows/achieves");
		private static readonly Str str_DataWindows_ShopBox = Str.create("Data/Windows/ShopBox");
		
		private static readonly Str str_DataWindows_AchieveFound = Str.create("Data/Windows/AchieveFound");
		private static readonly Str str_DataWindows_CraftCompleteWindow = Str.create( "Data/Windows/CraftCompleteWindow" );
		private static readonly Str str_DataWindows_CollectibleFoundWindow = Str.create("Data/Windows/CollectibleFoundWindow" );
		private static readonly Str str_DataWindows_CertificateFoundWindow = Str.create("Data/Windows/CertificateFoundWindow" );
		private static readonly Str str_DataWindows_CriminalTagsFoundWindow = Str.create("Data/Windows/CriminalTagsFoundWindow" );
		private static readonly Str str_DataWindows_LevelWinPopup = Str.create("Data/Windows/LevelWinPopup" );
		
		private static readonly Str str_DataWindows_authors = Str.create("Data/Windows/authors");

		private static readonly Str str_DataWindows_changePlayerWindow = Str.create( "Data/Windows/changePlayerWindow" );

		/// <summary>
		/// The UIWindowLoadedEvent listener compares against both menu paths. Only windows loaded
		/// from these two paths run onMainMenuLoaded.
		/// </summary>
		private static readonly Str str_DataWindows_mainMenuStandard = Str.create( "Data/Windows/mainMenuStandard" );
		private static readonly Str str_DataWindows_mainMenuCollector = Str.create( "Data/Windows/mainMenuCollector" );
		
		/// <summary>
		/// The three map paths share one window factory. Whichever map is entered is stored in the
		/// profile so that RETURN_TO_MAP can reload it.
		/// </summary>
		private static readonly Str str_DataWindows_mapExtra = Str.create( "Data/Windows/mapExtra" );

		private static readonly Str str_DataWindows_map = Str.create( "Data/Windows/map" );

		private static readonly Str str_DataWindows_debugMap = Str.create( "Data/Windows/debugMap" );

		private static readonly Str str_DataWindows_infoWindow = Str.create("Data/Windows/infoWindow");

		private static readonly Str str_DataWindows_evidence = Str.create("Data/Windows/evidence");
		
		private static readonly Str str_DataWindows_criminalTags = Str.create("Data/Windows/criminalTags");

		private static readonly Str str_DataWindows_MessageGodBox = Str.create("Data/Windows/MessageGodBox");

		private static readonly Str str_DataWindows_ExtraBox = Str.create("Data/Windows/ExtraBox");

		private static readonly Str str_DataWindows_ExtraBox1 = Str.create("Data/Windows/ExtraBox1");

		/// <summary>
		/// Logic variable names that onLevelLoadedHandler sets on every level load, either to their
		/// defaults or to their defaults scaled by a shop coefficient.
		/// </summary>
		private static readonly Str str_workTimeCave = Str.create( "workTimeCave" );
		
		private static readonly Str str_workTimeForWorker2k = Str.create("workTimeForWorker2k" );
		private static readonly Str str_workTimeForWorker3k = Str.create("workTimeForWorker3k" );
		private static readonly Str str_workTimeForWorker4k = Str.create("workTimeForWorker4k" );

		private static readonly Str str_workTimeForWorkerBuild4k = Str.create("workTimeForWorkerBuild4k" );
		private static readonly Str str_workTimeForWorkerBuild6k = Str.create("workTimeForWorkerBuild6k" );
		
		private static readonly Str str_thermometerTimeLVL29 = Str.create("thermometerTimeLVL29" );
		private static readonly Str str_thermometerTimeLVL31 = Str.create("thermometerTimeLVL31" );
		




		/// <summary>
		/// Adds no extra processing of the data model; the model itself comes from createDataModel.
		/// </summary>
		protected override void onProcessDataModel(DataModel model)
		{
			
		}
		
		
		/// <summary>
		/// Returns false and changes nothing while isCanOpenPauseMenu refuses. Otherwise it saves
		/// whether tutorial scripts were enabled into OptionsWindow.lastTutorialScriptsState, turns
		/// them off during the pause, and shows the pause window.
		/// </summary>
		public override bool openPauseMenu()
		{
			if(isCanOpenPauseMenu() == true)
			{
				// The state has to be read before the scripts are disabled, because the saved flag
				// is the only record of what it was before the pause.
				OptionsWindow.lastTutorialScriptsState = ManuscriptEngine.isEnabledScriptsForType(SystemStrings.str_tutorial );
				if(OptionsWindow.lastTutorialScriptsState == true)
				{
					ManuscriptEngine.enableScriptsForType(SystemStrings.str_tutorial, false);
				}
				myPauseWindow.showNow();
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Allows pausing only when the pause window exists, the pause window has not already
		/// paused the game, and no tutorial, level start window, comic, dialog, achievement tooltip
		/// or craft, collectible or certificate popup is active. A popup that is still null counts
		/// as inactive.
		/// </summary>
		private bool isCanOpenPauseMenu()                                                                                
		{
			if ((myPauseWindow != null) && (!GameTime.IsPausedByPauseWindow()) && (!TutorialManager.isTutorialActive()))
			{
				if ((RescueTeamLevel.myLevelStartWindow == null) || (!RescueTeamLevel.myLevelStartWindow.isActive()))
				{
					if ((!Comics.isActive) && (!Dialog.isActive))
					{
						if ((myAchieveFoundTooltip == null) || (!myAchieveFoundTooltip.isActive()))
						{
							if ((myCraftCompleteWindow == null) || (!myCraftCompleteWindow.isActive()))
							{
								if ((myCollectibleFoundWindow == null) || (!myCollectibleFoundWindow.isActive()))
								{
									if ((myCertificateFoundWindow == null) || (!myCertificateFoundWindow.isActive()))
									{
										return true;
									}
								}
							}
						}
					}
				}
			}
			return false;
		}
		
		protected override DataModel createDataModel() 
		{
			// The base boot manager builds its data model through this factory method, so the game
			// gets its own model type.
			return new RescueTeamGameDataModel();
		}
		public override void toggleShowUI()
		{
			// Does nothing until initGameLogic has created the main UI window.
			if (myLevelMainUIWindow != null)
			{
				myLevelMainUIWindow.toggleShowUI();
			}
		}
		
        public override void showUI(bool isShow)
        {
			// Editor mode always hides the UI: showUI(true) while editing ends up as showUI(false)
			// on the window.
			myLevelMainUIWindow.showUI(!GameContext.isEditorMode() && isShow);
        }
		



        /// <summary>
        /// Runs before the loading jobs. Everything registered here has to exist before any level
        /// data or script asks for these feature or action names.
        /// </summary>
        protected override void onStartBeginProcess()
        {
			// зарегистрируем фабрики действий
			FeatureFabric.registerFeatureFabric(SystemStrings.str_workCompleted,
				delegate { return new WorkCompletedFeature(); });
			FeatureFabric.registerFeatureFabric(RescueTeamStrings.str_gooddogWorkerBaseFeature,
				delegate { return new GooddogWorkerBaseFeature(); });

			// Runs for every feature click. The booster upgrade production feature skips the hook
			// and returns the condition result unchanged. For other features, failed conditions
			// show a worker path hint and fire CantDoActionsEvent, but only if at least one rescue
			// base exists.
			FeatureBase.myClickConditionHook = delegate(App.Entity entity, FeatureBase feature, bool allConditionsCheckState)
			{
				if (feature.getName() != RescueTeamStrings.str_boosterUpgradeProduction)
				{
					if (!allConditionsCheckState)
					{
						List<ForwardingEntity> rescueBases = GameContext.gameObjectDescriptorManager.getEntitiesWithRole(RescueTeamStrings.str_rescuebase);
						if ((rescueBases != null) && (rescueBases.Count != 0))
						{
							WorkerBaseFeature workerBase;
							// findPathTo fills workerBase through its out parameter.
							// showImpassablePath then receives both the path and that base, so the
							// two calls cannot be split apart.
							WorkerBaseFeature.showImpassablePath(WorkerBaseFeature.findPathTo(entity, out workerBase, SystemStrings.str_worker, true, false, null), workerBase);
							GameContext.eventRouter.fireEvent<CantDoActionsEvent>(new CantDoActionsEvent(null));
						}
					}
					// This runs after the failure feedback, so an entity with disabled clicks and
					// failed conditions still shows the path hint. Even when the conditions pass,
					// it makes the click return false.
					if (EntityUtils.isClickActionsDisabled(entity))
					{
						return false;
					}
				}
				return allConditionsCheckState;
			};
			
			// Each script-facing action name is registered with an action object built here.
			// ActionFabric looks actions up by the string key, so renaming a key changes which
			// scripts can reach the action.
			ActionFabric.registerAction(Str.create("setSelectorByName"), new SetSelectorByObjName());
			ActionFabric.registerAction(Str.create("fireResourceAddedEvent"), new FireResourceAddedEvent());
			ActionFabric.registerAction(Str.create("createBaseOfWorker"), new CreateBaseOfWorker());
			ActionFabric.registerAction(Str.create("insertBrain"), new InsertBrain());
			ActionFabric.registerAction(Str.create("runAround"), new RunAroundAction());
			ActionFabric.registerAction(Str.create("delayProgressbar"), new DelayProgressbarAction(0));
			ActionFabric.registerAction(Str.create("harvestEffect"), new HarvestEffectAction());
			ActionFabric.registerAction(Str.create("createIconsCarousel"), new CreateIconsCarouselAction());
			ActionFabric.registerAction(Str.create("createMovingCloud"), new CreateMovingCloudAction());
			ActionFabric.registerAction(Str.create("repeater"), new RepeaterAction());
			ActionFabric.registerAction(Str.create("checkCraft"), new CheckCraftAction());
			ActionFabric.registerAction(Str.create("addActorToBase"), new AddActorToBase());
			ActionFabric.registerAction(Str.create("processActionsForObject"), new ProcessActionsForObjectAction());
			ActionFabric.registerAction(Str.create("saveDotPositions"), new SaveDotPositionsToBlackBoardAction());
			ActionFabric.registerAction(Str.create("changePart"), new ChangePartAction());
			ActionFabric.registerAction(Str.create("gooddogSwimWorkAction"), new GooddogSwimWorkAction());
			ActionFabric.registerAction(Str.create("addThermometer"), new AddThermometerAction());
			ActionFabric.registerAction(Str.create("circlesEffect"), new CirclesEffectAction());
			ActionFabric.registerAction(Str.create("openFailedMenu"), new OpenFailedMenuAction());
			ActionFabric.registerAction(Str.create("sendWorker"), new SendWorkerAction());
			ActionFabric.registerAction(Str.create("throwObject"), new ThrowObject());
			ActionFabric.registerAction(Str.create("traderCounterAction"), new TraderCounterAction());
			ActionFabric.registerAction(Str.create("startSnowAction"), new StartSnowAction());



			// vSync
			QualitySettings.vSyncCount = GameSettings.VSyncCount;
			if (GameSettings.VSyncCount == 0) {
				Application.targetFrameRate = GameSettings.TargetFrameRate;
			}
			else
			{
				Application.targetFrameRate = -1;
			}


			// Runs last, after every feature and action factory has been registered.
			RescueTeamAI.initAI();
		}
		

		public override System.Type getTutorialWindowClass ()
		{
			// Tells the base manager which tutorial window type to create for this game.
			return typeof(RescueTeamTutorialWindow);
		}
		
		
		protected override System.Type getLevelType()
		{
			// Level type reported to the base manager. onStartEndProcess also passes the same type
			// to the level manager.
			return typeof(RescueTeamLevel);
		}

		
        protected override void onStartEndProcess()
        {
			// The loading jobs are queued in this order: cursor textures, default players, game
			// logic, GUI quality, then started().
			addLoadingJob ( new VoidAction (delegate
			{
				GameContext.cursorManager.readCursorTextures(ApplicationSettings.useCommonResourcesOption());
			} ) );
			
			// добавляем плеера по умолчанию 
			addLoadingJob ( new VoidAction (delegate
			{
				// Creates the three default players with ids 0, 1 and 2. Only the third passes
				// false as its third argument.
				GameContext.createPlayer(0, RescueTeamStrings.str_newbie, true, true );
				GameContext.createPlayer(1, RescueTeamStrings.str_expert, true, true );
				GameContext.createPlayer(2, RescueTeamStrings.str_relax, false, true );
			} ) );
			
			// Игровая логика
			addLoadingJob ( new VoidAction (delegate
			{
				// Builds window factories, persistent popups, borders and listeners. Later jobs
				// and the menu listener depend on what it creates.
				initGameLogic ();
			} ) );
			
			// Настройка интерфейса
			addLoadingJob ( new VoidAction (delegate
			{
				initGUI ();
			} ) );
			
			addLoadingJob ( new VoidAction (delegate
			{
				started ();
			} ) );
			
			// Every loaded UI window starts the unshading tween. Only the two main menu paths go
			// on to onMainMenuLoaded and fading. In debug mode, a FastRunLevelNumber of 0 or more
			// then fires PLAY_LEVEL_<n>; for example, 7 fires "PLAY_LEVEL_7", which the default
			// branch of onActionEvent turns into playLevel("7").
			GameContext.eventRouter.registerListener<UIWindowLoadedEvent>( new EventCallback<UIWindowLoadedEvent> 
			(
				delegate(UIWindowLoadedEvent evt) 
				{
					GameContext.levelManager.createUnshadingTween(0.5f );
					if ((evt.windowPath == str_DataWindows_mainMenuStandard) || (evt.windowPath == str_DataWindows_mainMenuCollector))
					{
						onMainMenuLoaded(evt.windowObject);
						GameContext.levelManager.fadingOn();
                        if ( GameSettings.DebugMode() && GameSettings.FastRunLevelNumber >= 0 )
                        {
							GameContext.eventRouter.fireEvent<ActionEvent>(new ActionEvent("PLAY_LEVEL_" + GameSettings.FastRunLevelNumber, null ) );
						}
					}
			    }
			    )
			);
			
			// Every GameEventOne re-fits the side borders to the current screen through
			// onChangeScreenSize.
			GameContext.eventRouter.registerListener<GameEventOne>(
				new EventCallback<GameEventOne> 
				(
					delegate(GameEventOne evt) 
					{
						onChangeScreenSize();
					}
				)
			);


			// Registered after the loading jobs are queued but before any of them run, so levels
			// are created as RescueTeamLevel.
			GameContext.levelManager.setLevelObjectType(typeof(RescueTeamLevel));
        }
		
		public void initGUI ()
		{
			// Uses quality level 0. The true argument lets Unity apply expensive changes, such as
			// anti-aliasing, immediately.
			QualitySettings.SetQualityLevel (0, true);
		}

		/// <summary>
		/// Order matters here. Bind hooks and window and manuscript factories are registered first,
		/// so that menus, maps and scripts opened later find them. Then the main UI, the rocket and
		/// the popups are created, and finally the listeners that use those objects.
		/// </summary>
		public void initGameLogic ()
		{
			GameObjectDescriptorManager.bindHook = new GameObjectDescriptorManager.DelegateBindingHook(BaseBootManager.bindHandler);
			GameObjectDescriptorManager.unbindHook = new GameObjectDescriptorManager.DelegateBindingHook(BaseBootManager.unbindHandler);

			registerWindowFabrics();
			registerManuscriptFabrics();
			
			
			// All navigation and level commands come through this one ActionEvent listener,
			// onActionEvent.
			GameContext.eventRouter.registerListener<ActionEvent>(new EventCallback<ActionEvent>(onActionEvent));
			
			myLevelMainUIWindow = BaseObject.createObject<LevelMainUIWindow>();
			myLevelMainUIWindow.setActive(false);
			// Parenting the main UI under this manager ties its transform to the boot object.
			myLevelMainUIWindow.transform.parent = this.transform;
			
			
			if ( myRocket == null )
			{
				// Builds the rocket from its prefab, hides it, and stops its particles. It stays
				// that way until startFireworks plays it.
				myRocket = BaseObject.createObject<PrefabObject>();
				myRocket.setFromResource(Str.create("Prefabs/Rocket"));
				GameContext.addObject(myRocket);
				myRocket.transform.localPosition = new UnityEngine.Vector3(0, -5, 510f );
				myRocket.setActive(false);
				// The particle system is read from the prefab instance. Both static fireworks
				// helpers assume this field is set.
				myRocketParticleSystem = myRocket.getPrefabInstance().GetComponent<ParticleSystem>();
				myRocketParticleSystem.Stop();
			}
			
			
			// The tooltip is opened as a non-modal top window. The other popups below are opened
			// as SystemTop.
			myAchieveFoundTooltip = GameContext.windowManager.openWindow<AchieveFoundWindow>(str_DataWindows_AchieveFound,
				WindowType.SystemTopNoModal);
			
		    // Only the Y offset comes from GameConfig; X and Z are fixed here.
		    myAchieveFoundTooltip.myPositionOffset = new UnityEngine.Vector3(0.29f, GameConfig.AchieveTooltipOffsetY, -1f);
			
			// Each popup is hidden right after opening and added to GameContext. Later code shows
			// this same instance instead of opening a new one.
			myAchieveFoundTooltip.hideNow();
			GameContext.addObject(myAchieveFoundTooltip);

			myCraftCompleteWindow = GameContext.windowManager.openWindow<CraftCompleteWindow>(str_DataWindows_CraftCompleteWindow,
				WindowType.SystemTop);
			myCraftCompleteWindow.hideNow();
			GameContext.addObject(myCraftCompleteWindow);

			myCollectibleFoundWindow = GameContext.windowManager.openWindow<CollectibleFoundWindow>(str_DataWindows_CollectibleFoundWindow,
				WindowType.SystemTop);
			myCollectibleFoundWindow.hideNow();
			GameContext.addObject(myCollectibleFoundWindow);

			myCertificateFoundWindow = GameContext.windowManager.openWindow<CertificateFoundWindow>(str_DataWindows_CertificateFoundWindow,
				WindowType.SystemTop);
			myCertificateFoundWindow.hideNow();
			GameContext.addObject(myCertificateFoundWindow);

			myCriminalTagsFoundWindow = GameContext.windowManager.openWindow<CriminalTagsFoundWindow>(str_DataWindows_CriminalTagsFoundWindow,
				WindowType.SystemTop);
			myCriminalTagsFoundWindow.hideNow();
			GameContext.addObject(myCriminalTagsFoundWindow);
			

			// The borders must exist before the close listener below. That listener reacts to any
			// closed window by showing the borders again, unless the editor is active.
			createOuterBorders();

			GameContext.eventRouter.registerListener<UIWindowClosedEvent>(
				new EventCallback<UIWindowClosedEvent> 
				(
					delegate(UIWindowClosedEvent evt) 
					{
						setOuterBordersVisible(!GameContext.isEditorMode());
					}
				)
			);


			// Unlike the popups above, the win popup is opened as a System window.
			myLevelWinPopup = GameContext.windowManager.openWindow<LevelWinPopup>(	str_DataWindows_LevelWinPopup , WindowType.System);
			myLevelWinPopup.hideNow();
			GameContext.addObject(myLevelWinPopup);
			
			
			// Collectors edition with level guides gets the collector pause box; every other
			// combination gets the standard one.
			if ( GameSettings.CollectorsEdition() && GameConfig.ShowLevelGuides )
			{
				myPauseWindow = GameContext.windowManager.openWindow<RescueTeamPauseWindow>(str_DataWindows_PauseGameBoxCollector, WindowType.System );
			}
			else
			{
				myPauseWindow = GameContext.windowManager.openWindow<RescueTeamPauseWindow>(str_DataWindows_PauseGameBoxStandard, WindowType.System );
			}

			// Hidden at once. openPauseMenu later shows this instance via showNow.
			myPauseWindow.hideNow();
			GameContext.addObject(myPauseWindow);
			
			

			// Routes completed triggers by their action string. Each case casts myParameter to the
			// type it expects, string or int, so a trigger carrying another type throws
			// InvalidCastException.
			GameContext.eventRouter.registerListener
			(
				new EventCallback<TriggerCompletedEvent>
				(
					delegate(TriggerCompletedEvent action)
					{
						switch ( action.TRIGGER_ACTION )
						{
							case "craft.open":
								// Marks the recipe as opened by the user, then announces it with
								// CraftRecipeOpenEvent using the same name.
								GameContext.gameObjectDescriptorManager.getCraftRecipeByName(Str.create((string)action.myParameter)).setIsOpenByUser(true);
								GameContext.eventRouter.fireEvent<CraftRecipeOpenEvent>( new CraftRecipeOpenEvent( (string)action.myParameter ) );
								break;
							
							case "achieveCompleted":
								AchieveManager.setAchieveCompleted((int)action.myParameter, true);
								break;

							case "levelCompleted":
								// The level is marked completed right away. completeLevel then
								// sets the flag again when it runs after the 500 delay on the
								// gameplay processor, which completeLevel itself also uses with
								// millisecond values.
								LevelObject levelObject = LevelObject.getLevelObject();
								if (levelObject != null)
								{
									levelObject.setCompleted(true);
								}
								
								GameContext.gameplayProcessor.Schedule
								(
									500,
									delegate()
									{
										completeLevel();
									},
									"completeLevel"
								);
								break;
						}     
					}
				)
			);

			// Copies a resource amount into the logic variable of the same name. Resources without
			// a matching variable are ignored.
			GameContext.eventRouter.registerListener
			( 
				new EventCallback<ResourceSetEvent>
				(
					delegate(ResourceSetEvent evt) 
					{ 
						CalcVarBase temp = GameContext.logicManager.tryGetVariable( evt.RESOURCE_NAME );
						if (temp != null)
						{
							temp.setValue( evt.AMOUNT );
						}
					}
				)
			);
			
			
			// Binding handler for character roles. Each component is looked up by its cached index
			// first and then by a key from the entity engine. Known animal animators get a fixed
			// species speed times the current character run coefficient; any other animator falls
			// back to the role-based lookup.
			GameContext.gameObjectDescriptorManager.registerRoleTypeHandler(SystemStrings.str_character,
				(character, role) =>
				{
					WorkerState unitWorkComponent = character.GetComponent<WorkerState>(WorkerState.index);
					if (unitWorkComponent == null)
					{
						unitWorkComponent = character.GetComponent<WorkerState>(GameContext.entityEngine.getComponentKey<WorkerState>());
					}

					ValueProviderComponent speedComponent = character.GetComponent<ValueProviderComponent>(ValueProviderComponent.index);
					if ( speedComponent == null )
					{
					    speedComponent = character.GetComponent<ValueProviderComponent>(GameContext.entityEngine.getComponentKey<ValueProviderComponent>());
					}
					
					switch ( EntityUtils.getMeshAnimatorName(character).String )
					{
						case "dog":
							// These calls use the float overload, so the speed and job values are
							// captured when the entity binds. Later changes to the EELevelObject
							// coefficients do not reach these animals.
							setupSpeedAndUnitWorkComponents ( speedComponent, unitWorkComponent, GameConfig.DogSpeed * EELevelObject.myCharacterRunSpeedCoeff , EELevelObject.myCharacterJobSpeedCoeff );
							break;
                        case "cat":
	                        setupSpeedAndUnitWorkComponents ( speedComponent, unitWorkComponent, GameConfig.CatSpeed * EELevelObject.myCharacterRunSpeedCoeff , EELevelObject.myCharacterJobSpeedCoeff );
							break;
                        case "kangaroo":
	                        setupSpeedAndUnitWorkComponents ( speedComponent, unitWorkComponent, GameConfig.KangarooSpeed * EELevelObject.myCharacterRunSpeedCoeff , EELevelObject.myCharacterJobSpeedCoeff );
							break;
                        case "panda":
	                        setupSpeedAndUnitWorkComponents ( speedComponent, unitWorkComponent, GameConfig.PandaSpeed * EELevelObject.myCharacterRunSpeedCoeff , EELevelObject.myCharacterJobSpeedCoeff );
							break;
                        case "bear":
	                        setupSpeedAndUnitWorkComponents ( speedComponent, unitWorkComponent, GameConfig.BearSpeed * EELevelObject.myCharacterRunSpeedCoeff , EELevelObject.myCharacterJobSpeedCoeff );
							break;
		                default:
	                        // The role overload rebuilds speed and job values on every read, so
	                        // coefficient changes during a level still apply.
	                        setupSpeedAndUnitWorkComponents ( speedComponent, unitWorkComponent, role );
							break;
					}
				}
			);
			
			
			// Binding handler for people roles. Components are found the same way as for
			// characters.
			GameContext.gameObjectDescriptorManager.registerRoleTypeHandler(RescueTeamStrings.str_people,
			                                                    ( people, role ) =>
			                                                    {
			    WorkerState unitWorkComponent = people.GetComponent<WorkerState>(WorkerState.index);
			    if ( unitWorkComponent == null )
			    {
			        unitWorkComponent = people.GetComponent<WorkerState>(GameContext.entityEngine.getComponentKey<WorkerState>());
			    }
			
			    ValueProviderComponent speedComponent = people.GetComponent<ValueProviderComponent>(ValueProviderComponent.index);
			    if ( speedComponent == null )
			    {
			        speedComponent = people.GetComponent<ValueProviderComponent>(GameContext.entityEngine.getComponentKey<ValueProviderComponent>());
			    }
					
			    // Both lambdas read GameConfig and the EELevelObject coefficients on every call,
			    // so later coefficient changes take effect.
			    speedComponent.getValue = new FloatFunc(delegate{ return GameConfig.CharacterSpeed * EELevelObject.myCharacterRunSpeedCoeff; });
			    unitWorkComponent.myJobSpeedCoeff =  new FloatFunc(delegate{ return EELevelObject.myCharacterJobSpeedCoeff; });
			} );
		}



		public override void openOptionsWindow()
		{
			// The options window opens behind a fog layer with the standard window-show tween.
			GameContext.windowManager.openWindowWithFog<RescueTeamOptionsWindow>(str_DataWindows_options, WindowType.System, TweenFactory.BuildWindowShowTween );
		}

		/// <summary>
		/// Goes through every well slot and writes 500 shop points for each one that has a
		/// non-empty name. Any existing balance under "&lt;name&gt;_SHOP_POINTS" is overwritten,
		/// not added to.
		/// </summary>
		public override void addGlobalResource()
		{
			for (int i = 0; i < GameContext.getWellCount(); ++i)
			{
				Str playerName = GameContext.getWellName(i);
				if (!Str.isNullOrEmpty(playerName))
				{
					GameContext.userProfile.putIntValue(playerName?.ToString() + "_SHOP_POINTS" , 500 );
				}
			}
		}


		/// <summary>
		/// Handles the end of a level. The reward bookkeeping runs in a job scheduled at 0. The
		/// rest, which pauses the game, clears fireworks and fog, runs the afterword and shows the
		/// win popup, runs after GameConfig.LevelCompletedEventDelay. If the level object is
		/// destroyed before then, that job is cancelled.
		/// </summary>
		private void completeLevel()
		{
			// The fog screen covers the scene until the delayed job destroys it. Its name makes it
			// easy to find in the hierarchy.
			BaseObject fogScreen = GameContext.windowManager.createFogScreen(WindowType.SystemTop);
			fogScreen.name = "fog: levelCompleted";
			
			LevelObject levelObject = LevelObject.getLevelObject();
			// Everything below needs the level object, which the delegates also capture.
			Guard.NullLocalVariable(levelObject, "levelObject");
			levelObject.setCompleted(true);
			
			int levelTime = 0;
			int levelNum = levelObject.getLevelNum();
			// Time counts only in time mode and for non-negative level numbers. Otherwise
			// levelTime stays 0, and stars are worked out from 0.
			if ((levelNum >= 0) && (GameContext.isTimeMode()))
			{
				levelTime = (int)GameContext.getLevelTime();
			}
			
			// Sent before the reward job runs, so ActionEvent listeners hear about completion
			// before the profile is updated.
			GameContext.eventRouter.fireEvent<ActionEvent>(new ActionEvent("levelCompleted", null));
			
			GameContext.jobProcessor.Schedule
			(
				0,
				delegate()
				{
					//настраиваемся на левел комплит
					if (levelNum >= 0)
					{
						startFireworks(true);

						// The sound name ends with the star count; for example, 3 stars plays
						// "level_finish_joy_3".
						GameContext.audioManager.playSound("level_finish_joy_" + RescueTeamLogicHelper.getLevelStarsAmount(levelTime, levelObject),
							false, 8);						

						// Two bursts, at 0 and 3000, give eight salute sounds in total, at 0,
						// 1500, 2250, 2500, 3000, 4500, 5250 and 5500.
						playFireworksSound(0);
						playFireworksSound(3000);
						
						GameContext.logicManager.setVariableValue(SystemStrings.str_lastLevelTime, levelTime);
						
						int stars = RescueTeamLogicHelper.getLevelStarsAmount(levelTime, levelObject);
						GameContext.logicManager.setVariableValue(SystemStrings.str_lastLevelStars, stars);
						
						// начисление очков магазина
						string playerName = GameContext.gameMode().String;
						int oldStars =  GameContext.userProfile.getIntValue(playerName + "_STARS_LEVEL_" + levelNum);
						// Points are paid only for improving on the best result. With a stored
						// best of 1 and a new result of 3, points rise by 2 and lastShopPoints
						// becomes 2. Replaying with 2 stars pays nothing and leaves lastShopPoints
						// as it was.
						if (stars > oldStars)
						{
							GameContext.userProfile.putIntValue(playerName + "_STARS_LEVEL_" + levelNum, stars);
							int points = GameContext.userProfile.getIntValue(playerName + "_SHOP_POINTS");
							points += stars - oldStars;
                            GameContext.userProfile.putIntValue(playerName + "_SHOP_POINTS", points);
                            GameContext.logicManager.setVariableValue(RescueTeamStrings.str_lastShopPoints, stars - oldStars );
							GameContext.userProfile.putIntValue(playerName + "_STARS_LEVEL_" + levelNum, stars );
						}
					
						
						LogicHelper.writeLevelInfoToProfile( playerName, levelNum,  levelTime); 

						// сохранение уликсов
						for (int i = 0; i < GameConfig.CriminalTagsAmount(); ++i)
						{
							if (RescueTeamLogicHelper.getCriminalTagVariableValue(i) > 0 )
							{
								GameContext.userProfile.putBoolValue( playerName + "_CRIMINAL_TAG_FOUND_" + i, true );
							}
						}
						
						// сохранение бонусных вещей 
						for (int i = 1 ; i <= 100; ++i)
						{
							Str extraVarName = Str.create( "gmextrasectwoitm" + i );
							if (GameContext.logicManager.containsVar( extraVarName )  && (GameContext.logicManager.getVariableValueAsInt( extraVarName ) > 0) )
							{
								GameContext.userProfile.putBoolValue( playerName + "_gmextrasectwoitm_found_" + i, true );
							}
						}
						
					}
				}
				,"levelCompleted"
			);
			
			// Shows the level UI again right away, while the delayed epilogue is still pending.
			showUI(true);
			
			// Время для отложенных событий
            int delayedTimeMs = GameConfig.LevelCompletedEventDelay;
			// Сколько времени уже используем ресурсов
			float startFrameTimeMoment = Time.realtimeSinceStartup;
			// Сколько миллисекунд заняли действия для текущего фрейма 
			int ellapsedMilliseconds = (int)((Time.realtimeSinceStartup - startFrameTimeMoment ) * 1000);
			// Сколько времени осталось для эпилога
			int delayTime = delayedTimeMs - ellapsedMilliseconds;
			// A negative result is clamped to 0, so the job still runs, at the next opportunity.
			if ( delayTime < 0 )
			{
				delayTime = 0;
			}
			
			ScheduledJob jobLevelCompleted = GameContext.gameplayProcessor.Schedule
			(
				delayTime,
				delegate() 
				{
					// Pausing through level logic freezes gameplay before the fog and fireworks
					// are removed and the afterword starts.
					GameTime.SetPausedByLevelLogic(true);
					
					if ( fogScreen != null )
					{
						fogScreen.destroy();
					}
					
					stopAndHideFireworks();
					
					// The afterword is keyed by the level's window name. The win popup appears
					// only in its completion callback, which also stops achievement listening and
					// restarts the first sound source before the win sound plays.
					processAfterword( levelObject.getWindowName(), delegate()
					{
						AchieveManager.stopListen();
						myLevelWinPopup.initialize();
						myLevelWinPopup.show();
						GameContext.audioManager.stopSoundSource1(false);
						GameContext.audioManager.startSoundSource1();
						GameContext.audioManager.playSound("win_window", false, 8);
					});
				}
				, "LevelCompletedJob"
			);
			
			// Leaving or destroying the level before the delay ends cancels the pending job, so no
			// popup appears for a level that no longer exists.
			levelObject.addDestroyHandler( delegate()
            {            
                GameContext.gameplayProcessor.Cancel(jobLevelCompleted);
            } );
		}
		
		
		/// <summary>
		/// Job speed per role. Workers use their own coefficient. Agents, firemen, medics,
		/// policemen and good dogs use the character coefficient. Vehicles multiply it by a
		/// level-specific factor; for example, a character coefficient of 1.2 and a boat factor of
		/// 0.5 give 0.6. Other roles get the plain character coefficient.
		/// </summary>
		private static float getJobSpeedByRole( Str role )
		{
			if ( role == SystemStrings.str_worker)
			{
				return EELevelObject.myWorkerJobSpeedCoeff;
			}
			else if ( role == RescueTeamStrings.str_agent || role ==  RescueTeamStrings.str_fireman || role ==  RescueTeamStrings.str_medic 
				|| role ==  RescueTeamStrings.str_policeman || role ==  RescueTeamStrings.str_gooddog )
			{
				return EELevelObject.myCharacterJobSpeedCoeff;
			}
			
			else if ( role == RescueTeamStrings.str_boat )
			{
				return EELevelObject.myCharacterJobSpeedCoeff * RescueTeamLevel.myBoatJobSpeedCoeff;
			}
			else if ( role == RescueTeamStrings.str_helicopter )
			{
				return EELevelObject.myCharacterJobSpeedCoeff * RescueTeamLevel.myHelicopterJobSpeedCoeff;
			}
			else if ( role == RescueTeamStrings.str_bulldozer )
			{
				return EELevelObject.myCharacterJobSpeedCoeff * RescueTeamLevel.myBulldozerJobSpeedCoeff;
			}
			else if ( role == RescueTeamStrings.str_cranemachine )
			{
				return EELevelObject.myCharacterJobSpeedCoeff * RescueTeamLevel.myCraneJobSpeedCoeff;
			}
			else if ( role == RescueTeamStrings.str_liftcabine )
			{
				return EELevelObject.myCharacterJobSpeedCoeff * RescueTeamLevel.myLiftCabineJobSpeedCoeff;
			}
			else if ( role == RescueTeamStrings.str_plane )
			{
				return EELevelObject.myCharacterJobSpeedCoeff * RescueTeamLevel.myPlaneJobSpeedCoeff;
			}
			else if ( role == RescueTeamStrings.str_train )
			{
				return EELevelObject.myCharacterJobSpeedCoeff * RescueTeamLevel.myTrainJobSpeedCoeff;
			}
			
			
			// default
			return EELevelObject.myCharacterJobSpeedCoeff;
		}
		
		private static float getRunSpeedByRole( Str role )
		{
			// The role's base run speed is scaled by the level logic coefficient for the same
			// role.
			return _getRunSpeedByRole( role ) * EELevelObject.getSpeedLogicCoefficient(role);
		}
		
		/// <summary>
		/// Base run speed per role. Workers and characters multiply their config speed by the
		/// matching run coefficient, and vehicles also by a level factor; for example, a helicopter
		/// at 4 × 1.1 × 2 gives 8.8. Animal roles return their raw config speed with no
		/// coefficient, and unknown roles use CharacterSpeed times the character run coefficient.
		/// </summary>
		private static float _getRunSpeedByRole( Str role )
		{
			if ( role == SystemStrings.str_worker)
			{
				return GameConfig.WorkerSpeed * EELevelObject.myWorkerRunSpeedCoeff;
			}
			
			else if ( role == RescueTeamStrings.str_agent )
			{
				return GameConfig.AgentSpeed * EELevelObject.myCharacterRunSpeedCoeff;
			}
			else if ( role == RescueTeamStrings.str_fireman)
			{
				return GameConfig.FiremanSpeed*EELevelObject.myCharacterRunSpeedCoeff;
			}
			else if ( role == RescueTeamStrings.str_medic )
			{
				return GameConfig.MedicSpeed*EELevelObject.myCharacterRunSpeedCoeff;
			}
			else if ( role == RescueTeamStrings.str_policeman )
			{
				return GameConfig.PolicemanSpeed*EELevelObject.myCharacterRunSpeedCoeff;
			}
			else if ( role == RescueTeamStrings.str_gooddog)
			{
				return GameConfig.GoodDogSpeed*EELevelObject.myCharacterRunSpeedCoeff;
			}

			
			else if ( role == RescueTeamStrings.str_boat )
			{
				return GameConfig.BoatSpeed * EELevelObject.myCharacterRunSpeedCoeff * RescueTeamLevel.myBoatRunSpeedCoeff;
			}
			else if ( role == RescueTeamStrings.str_helicopter )
			{
				return GameConfig.HelicopterSpeed * EELevelObject.myCharacterRunSpeedCoeff * RescueTeamLevel.myHelicopterRunSpeedCoeff;
			}
			else if ( role == RescueTeamStrings.str_bulldozer )
			{
				return GameConfig.BulldozerSpeed * EELevelObject.myCharacterRunSpeedCoeff * RescueTeamLevel.myBulldozerRunSpeedCoeff;
			}
			else if ( role == RescueTeamStrings.str_cranemachine )
			{
				return GameConfig.CraneSpeed * EELevelObject.myCharacterRunSpeedCoeff * RescueTeamLevel.myCraneRunSpeedCoeff;
			}
			else if ( role == RescueTeamStrings.str_liftcabine )
			{
				return GameConfig.LiftCabineSpeed * EELevelObject.myCharacterRunSpeedCoeff * RescueTeamLevel.myLiftCabineRunSpeedCoeff;
			}
			else if ( role == RescueTeamStrings.str_plane )
			{
				return GameConfig.PlaneSpeed * EELevelObject.myCharacterRunSpeedCoeff * RescueTeamLevel.myPlaneRunSpeedCoeff;
			}
			else if ( role == RescueTeamStrings.str_train )
			{
				return GameConfig.TrainSpeed * EELevelObject.myCharacterRunSpeedCoeff * RescueTeamLevel.myTrainRunSpeedCoeff;
			}
			
			
			else if ( role == RescueTeamStrings.str_dog
				|| role == RescueTeamStrings.str_dogForCure  
				|| role == RescueTeamStrings.str_dogForCureTea 
				|| role == RescueTeamStrings.str_dogForCurecold
				|| role == RescueTeamStrings.str_dogfirstaidkit 
				|| role == RescueTeamStrings.str_dogForBoat
				|| role == RescueTeamStrings.str_dogForLiftBase 
				|| role == RescueTeamStrings.str_dogForBulldozer 
				|| role == RescueTeamStrings.str_dogForHelicopter1 
				|| role == RescueTeamStrings.str_dogSavedByHelicopter 
				|| role == RescueTeamStrings.str_dogForGooddog)
			{
				return GameConfig.DogSpeed;
			}
			
			else if ( role == RescueTeamStrings.str_cat
				|| role == RescueTeamStrings.str_catForCure  
				|| role == RescueTeamStrings.str_catForCureTea 
				|| role == RescueTeamStrings.str_catForCurecold
				|| role == RescueTeamStrings.str_catfirstaidkit 
				|| role == RescueTeamStrings.str_catForBoat
				|| role == RescueTeamStrings.str_catForLiftBase 
				|| role == RescueTeamStrings.str_catForBulldozer 
				|| role == RescueTeamStrings.str_catForHelicopter1 
				|| role == RescueTeamStrings.str_catSavedByHelicopter 
				|| role == RescueTeamStrings.str_catForGooddog)
			{
				return GameConfig.CatSpeed;
			}
			else if ( role == RescueTeamStrings.str_kangaroo)
			{
				return GameConfig.KangarooSpeed;
			}
			else if ( role == RescueTeamStrings.str_panda)
			{
				return GameConfig.PandaSpeed;
			}
			else if ( role == RescueTeamStrings.str_bear)
			{
				return GameConfig.BearSpeed;
			}
			
			
			// default
			return GameConfig.CharacterSpeed * EELevelObject.myCharacterRunSpeedCoeff;
		}
		
		
		/// <summary>
		/// The lambdas capture only the role. Speed and job values are recomputed on every read
		/// from the current coefficients and the GameplayCoefficientsManager factors.
		/// </summary>
		private static void setupSpeedAndUnitWorkComponents ( ValueProviderComponent speedComponent, WorkerState unitWorkComponent , Str role )
		{
			speedComponent.getValue = new FloatFunc(delegate{ 
				return getRunSpeedByRole(role) * GameplayCoefficientsManager.getCharacterSpeedCoefficient(role); 
			});
			unitWorkComponent.myJobSpeedCoeff =  new FloatFunc(delegate{ 
				return getJobSpeedByRole(role) * GameplayCoefficientsManager.getCharacterWorkTimeCoefficient(role); 
			});
		}
		
		/// <summary>
		/// Both values are captured when this is called and stay fixed for the entity's lifetime.
		/// </summary>
		private static void setupSpeedAndUnitWorkComponents ( ValueProviderComponent speedComponent, WorkerState unitWorkComponent, 
			float speedValue , float jobSpeedValue )
		{
			speedComponent.getValue = new FloatFunc(delegate{ return speedValue; });
			unitWorkComponent.myJobSpeedCoeff =  new FloatFunc(delegate{ return jobSpeedValue; });
		}

        /// <summary>
        /// Needs the rocket that initGameLogic creates; before that, both static fields are null.
        /// Setting loop through the MainModule struct writes straight to the particle system.
        /// </summary>
        public static void startFireworks( bool loop  = false )
        {
			ParticleSystem.MainModule mainModule = myRocketParticleSystem.main;
			mainModule.loop = loop;
			myRocketParticleSystem.Play();
			myRocket.setActive(true);
		}

		public static void stopAndHideFireworks()
		{
			// Stops the particles and hides the rocket. completeLevel calls this before running
			// the afterword.
			myRocketParticleSystem.Stop();
			myRocket.setActive(false);
		}
		
		
		/// <summary>
		/// Schedules four salute sounds at delay, +1500, +2250 and +2500 on the job processor.
		/// completeLevel calls it twice to get a second burst.
		/// </summary>
		public void playFireworksSound(int delay)
		{
			GameContext.jobProcessor.Schedule( delay , delegate { GameContext.audioManager.playSound("salute", false, 8); }, "FireLaunch" );
			GameContext.jobProcessor.Schedule( delay + 1500, delegate { GameContext.audioManager.playSound("salute", false, 8); }, "FireBoom1" );
			GameContext.jobProcessor.Schedule( delay + 2250, delegate { GameContext.audioManager.playSound("salute", false, 8); }, "FireBoom2" );
			GameContext.jobProcessor.Schedule( delay + 2500, delegate { GameContext.audioManager.playSound("salute", false, 8); }, "FireAfter" );
		}

		/// <summary>
		/// Builds a top and a bottom plane (25.6 by 7.4 at Y ±12.8) tinted through the HSBA shader,
		/// plus the two animated side borders. All of them hang under one holder so they can be
		/// toggled together.
		/// </summary>
		private void createOuterBorders()
		{
			myScreenBordersHolder = BaseObject.createObject<BaseObject>();
			myScreenBordersHolder.name = "ScreenBordersHolder";
			GameContext.addObject(myScreenBordersHolder);
			
			//Top
			BaseObject screenBorderObjectTop = BaseObject.createObject<BaseObject>();
			screenBorderObjectTop.name = "screenBorderObjectTop";
			MeshUtils.createPlaneMesh(screenBorderObjectTop, 25.6f, 7.4f);
			screenBorderObjectTop.initializeRendererHolder();
			myScreenBordersHolder.addChild(screenBorderObjectTop, new Vector3(0f,12.8f,0f), false);
			screenBorderObjectTop.rendererHolder.allocMaterial("top", MaterialUtils.shaderHSBA);
			screenBorderObjectTop.rendererHolder.setHSBA(new Vector4(0f, 0f, -100f, 1f));
			screenBorderObjectTop.rendererHolder.updateShader();
			
			//Bottom
			BaseObject screenBorderObjectBottom = BaseObject.createObject<BaseObject>();
			screenBorderObjectBottom.name = "screenBorderObjectBottom";
			MeshUtils.createPlaneMesh(screenBorderObjectBottom, 25.6f, 7.4f);
			myScreenBordersHolder.addChild(screenBorderObjectBottom, new Vector3(0f,-12.8f,0f), false);
			screenBorderObjectBottom.initializeRendererHolder();
			screenBorderObjectBottom.rendererHolder.allocMaterial("bottom", MaterialUtils.shaderHSBA);
			screenBorderObjectBottom.rendererHolder.setHSBA(new Vector4(0f, 0f, -100f, 1f));
			screenBorderObjectBottom.rendererHolder.updateShader();
			
			//left
			myScreenBorderObjectLeft = AnimatorRegistry.createFromResource<MeshAnimator>(Str.create("earleft"));
			myScreenBorderObjectLeft.setSequence(SystemStrings.str_idle0, SequenceSwitchType.Normal);
			myScreenBorderObjectLeft.setFrame(0);
			myScreenBorderObjectLeft.registerForUpdates();
			myScreenBorderObjectLeft.name = "screenBorderObjectLeft";

			ObjectTransform visualComponent = myScreenBorderObjectLeft.getEntity().GetComponent<ObjectTransform>(ObjectTransform.index);			
			// Measured before any scaling. The later stretch factor is always relative to this
			// unscaled width.
			myScreenBorderObjectOriginalWidth = myScreenBorderObjectLeft.getBoundsMaxX(visualComponent) - myScreenBorderObjectLeft.getBoundsMinX(visualComponent);
			// Placed next to the left edge of the 16:9 area, offset by its own bounds.
			myScreenBordersHolder.addChild(myScreenBorderObjectLeft,new Vector3(CameraUtils.getMinX16x9()+
				myScreenBorderObjectLeft.getBoundsMinX(visualComponent),0f,0f), false);
			
			
			
			//right
			myScreenBorderObjectRight = AnimatorRegistry.createFromResource<MeshAnimator>(Str.create("earleft"));
			myScreenBorderObjectRight.setSequence(SystemStrings.str_idle0, SequenceSwitchType.Normal);
			myScreenBorderObjectRight.setFrame(0);
			myScreenBorderObjectRight.registerForUpdates();
			myScreenBorderObjectRight.name = "screenBorderObjectRight";
			
			visualComponent = myScreenBorderObjectRight.getEntity().GetComponent<ObjectTransform>(ObjectTransform.index);
			visualComponent.SetScaleX(-1f);
			visualComponent.ApplyTransform();
			myScreenBordersHolder.addChild(myScreenBorderObjectRight,new Vector3(CameraUtils.getMaxX16x9()+
				myScreenBorderObjectRight.getBoundsMaxX(visualComponent), 0f, 0f), false);
			
			// Fits both sides to the current screen right after they are created.
			updateOuterBordersSizeAndPosition();

    	}


		/// <summary>
		/// The free width is the distance from the 16:9 right edge to the screen's right edge.
		/// Borders stretch only when that width is larger than their original width; for example,
		/// original 2 and free 3 gives scale 1.5 on the left and -1.5 on the right. Otherwise they
		/// return to 1 and -1.
		/// </summary>
		private void updateOuterBordersSizeAndPosition()
        {
			float currentBorderObjectWidth = CameraUtils.getRightTopPoint().x  - CameraUtils.getMaxX16x9();
			
			if (myScreenBorderObjectLeft != null)
			{
				ObjectTransform visualComponent = myScreenBorderObjectLeft.getEntity().GetComponent<ObjectTransform>(ObjectTransform.index);
				if (currentBorderObjectWidth > myScreenBorderObjectOriginalWidth) 
				{
					visualComponent.SetScaleX(currentBorderObjectWidth /
					                         myScreenBorderObjectOriginalWidth);
				} else
				{
					visualComponent.SetScaleX(1f); 
				}
				// Position is set after the scale changes because the bounds used for the offset
				// depend on that scale.
				visualComponent.x = CameraUtils.getMinX16x9()+myScreenBorderObjectLeft.getBoundsMinX(visualComponent);
				visualComponent.ApplyTransform();
			}
			
			if (myScreenBorderObjectRight != null)
			{
				ObjectTransform visualComponent = myScreenBorderObjectRight.getEntity().GetComponent<ObjectTransform>(ObjectTransform.index);
				if (currentBorderObjectWidth > myScreenBorderObjectOriginalWidth) 
				{
					visualComponent.SetScaleX(-currentBorderObjectWidth /
					                         myScreenBorderObjectOriginalWidth);
				} else
				{
					// The right border keeps its mirrored sign in both branches.
					visualComponent.SetScaleX(-1f); 
				}
				visualComponent.x = CameraUtils.getMaxX16x9()+myScreenBorderObjectRight.getBoundsMaxX(visualComponent);
				visualComponent.ApplyTransform();
			}
			
		}

		public void setOuterBordersVisible(bool isVisible)
		{
			// Safe to call before the borders exist; it does nothing until createOuterBorders has
			// run.
			if (myScreenBordersHolder != null)
			{
				myScreenBordersHolder.setActive(isVisible);
			}
		}

		public static AuthorsWindow openAuthorsWindow()
        {
			// Static, so menu code can open the authors window without an instance. It opens with
			// fog and the show tween and returns the window.
			return GameContext.windowManager.openWindowWithFog<RescueTeamAuthorsWindow>(str_DataWindows_authors, WindowType.System, 
				TweenFactory.BuildWindowShowTween );
		}
		
		public static void openChangePlayerWindow()
		{
			// Opens the player selection window behind fog, with no tween.
			GameContext.windowManager.openWindowWithFog<RescueTeamChangePlayerWindow>(str_DataWindows_changePlayerWindow, WindowType.System );
		}
		

		private void registerWindowFabrics()
		{
			// Both menu variants share one factory type. onMainMenuLoaded relies on this when it
			// casts the loaded window to MainMenuWindow.
			GameContext.windowManager.registerWindowFabric(str_DataWindows_mainMenuStandard, new MainMenuWindowFabric());
			GameContext.windowManager.registerWindowFabric(str_DataWindows_mainMenuCollector, new MainMenuWindowFabric());

			// Normal, extra and debug maps all use the map window factory.
			GameContext.windowManager.registerWindowFabric(str_DataWindows_map, new RescueTeamMapWindowFabric());
			GameContext.windowManager.registerWindowFabric(str_DataWindows_mapExtra, new RescueTeamMapWindowFabric());
			GameContext.windowManager.registerWindowFabric(str_DataWindows_debugMap, new RescueTeamMapWindowFabric());
			
			GameContext.windowManager.registerWindowFabric(str_DataWindows_evidence, new EvidenceWindowFabric());
			GameContext.windowManager.registerWindowFabric(str_DataWindows_criminalTags, new CriminalTagsWindowFabric());
			
			GameContext.windowManager.registerWindowFabric(str_DataWindows_MessageGodBox, new MessageBoxWindowFabric());
		}

		private void registerManuscriptFabrics()
		{
			// Adds OpenFaceTutorialBox to the manuscript factory classes so scripts can create it.
			Manuscript.addFactoryClass(new OpenFaceTutorialBox());
		}





		public override void Update ()
		{
			// Runs every frame. When camera adjustment is on and the editor is off, the camera is
			// refit between 21:9 and 4:3 and four named layers are excluded.
			base.Update ();
			if (GameSettings.AdjustCamera && !GameContext.isEditorMode())
			{
				CameraUtils.adjustBetween_21x9_And_4x3(GameContext.getCamera(), 5.4f);
				CameraUtils.excludeLayer(GameContext.getCamera(), "Offscreen");
				CameraUtils.excludeLayer(GameContext.getCamera(), "Offscreen1");
				CameraUtils.excludeLayer(GameContext.getCamera(), "CompoundButton");
				CameraUtils.excludeLayer(GameContext.getCamera(), "SlideArea");
			}
		}
		
		protected override void onChangePlayerHandler ( PlayerChangedEvent evt )
		{
			// Runs after the base player change. It loads the achievement config, logging a load
			// error without rethrowing, and then resets achievement progress in either case.
			base.onChangePlayerHandler ( evt );
			// читаем конфиг ачивок
			try
			{
				AchieveManager.loadConfig( "achieve" );
			}
			catch (System.Exception e)
			{
				GameContext.errorManager.registerException(e, "");
			}
			// Сбрасываем прогресс по ачивкам
			AchieveManager.reset( "achieve" );

			// Mirrors purchases of shop items 0 to 15 into logic counters, so each
			// "global.shop<i>.purchase.counter" becomes 1 if bought and 0 otherwise.
			for (int i = 0; i < 16; i++)
			{
				GameContext.logicManager.setVariableValue(Str.create("global.shop" + i + ".purchase.counter"), RescueTeamLogicHelper.isShopItemPurchased(i) ? 1 : 0);
			}
		}
		
		private void onChangeScreenSize()
		{
			// Screen size changes only affect the side borders.
			updateOuterBordersSizeAndPosition();
		}
		
		
		/// <summary>
		/// Loads the profile if needed and then selects the current player and shows that player's
		/// name. If loading throws, the profile is cleared, an error box is shown, and the player
		/// change is done after the box closes; the early return also skips
		/// loadCameraFilterIfNecessary.
		/// </summary>
		private void onMainMenuLoaded(UIWindowBaseObject windowObject)
		{
			if  (GameContext.userProfile.isProfileDataLoaded() == false )
			{
				try 
				{
					GameContext.userProfile.load();
				} catch (System.Exception)
				{
					GameContext.userProfile.clear();
					InfoWindow infoWindow = GameContext.windowManager.openWindowWithFog<InfoWindow>(str_DataWindows_infoWindow, 
						WindowType.System );
					infoWindow.setInfoText("%USER_PROFILES_INFO_FILE_ERROR%");
					infoWindow.setClosedDelegate( delegate
					{ 
						// Scheduled at 0 from the close callback, so the player switch runs as a
						// separate job after the info window has finished closing.
						GameContext.jobProcessor.Schedule( 0 , delegate 
						{ 
							tryToChangePlayer( GameContext.userProfile.getCurrentPlayerId(), null );
							( (MainMenuWindow)windowObject ).setUserName( GameContext.userProfile.getActivePlayerName() );
						}, "SetOrCreatePlayerJob" );
					});
					
					return;
				}
			}
			
			tryToChangePlayer(GameContext.userProfile.getCurrentPlayerId(), null);
			( (MainMenuWindow)windowObject ).setUserName( GameContext.userProfile.getActivePlayerName() );
			
			loadCameraFilterIfNecessary();
		}
		
		protected override void onLevelLoadedHandler(LevelLoadedEvent anEvent)
		{
			// Not in editor mode, this records the level as last played for the current game mode,
			// with separate keys for extra levels, and resets its completed flag to false. It then
			// applies shop-item effects to work times.
			base.onLevelLoadedHandler ( anEvent );
			if (!GameContext.isEditorMode())
			{
				// Save last played level 
				int levelNum = anEvent.levelObject.getLevelNum();
				if (LogicHelper.isExtraMode())
				{
					GameContext.userProfile.putIntValue(GameContext.gameMode()?.ToString() + "_LAST_PLAYED_EXTRA_LEVEL" , levelNum);
					GameContext.userProfile.putBoolValue(GameContext.gameMode()?.ToString() + "_WAS_LAST_PLAYED_EXTRA_LEVEL_COMPLETED" , false);
				}
				else
				{
					GameContext.userProfile.putIntValue(GameContext.gameMode()?.ToString() + "_LAST_PLAYED_LEVEL" , levelNum);
					GameContext.userProfile.putBoolValue(GameContext.gameMode()?.ToString() + "_WAS_LAST_PLAYED_LEVEL_COMPLETED" , false);
				}
				
				
				GameContext.levelManager.createUnshadingTween(0.5f);
				// Deferred to a job, so the main UI is initialized and shown after the level load
				// handler has returned.
				GameContext.jobProcessor.Schedule ( 0, delegate
				{
					myLevelMainUIWindow.initialize(); 
					showUI(true);
				}, "ShowLevelUIJob" );
				
				// Work times always start again from the variable defaults, so the shop
				// coefficient never compounds across loads. For example, a default of 4000 with a
				// coefficient of 0.75 gives 3000; the int cast truncates any fraction.
				if ( RescueTeamLogicHelper.isShopItemPurchased( 1 ))
				{
					GameContext.logicManager.setVariableValue(str_workTimeForWorkerBuild4k, (int)(TypeConvert.asFloat(GameContext.logicManager.getVariableDefaultValue(str_workTimeForWorkerBuild4k)) * GameConfig.ShopItem1Coeff ));
					GameContext.logicManager.setVariableValue(str_workTimeForWorkerBuild6k, (int)(TypeConvert.asFloat(GameContext.logicManager.getVariableDefaultValue(str_workTimeForWorkerBuild6k)) * GameConfig.ShopItem1Coeff ));
				}
				else
				{
					GameContext.logicManager.setVariableValue(str_workTimeForWorkerBuild4k, TypeConvert.asInt(GameContext.logicManager.getVariableDefaultValue(str_workTimeForWorkerBuild4k)));
					GameContext.logicManager.setVariableValue(str_workTimeForWorkerBuild6k, TypeConvert.asInt(GameContext.logicManager.getVariableDefaultValue(str_workTimeForWorkerBuild6k)));
				}
				

				// Shop item 2 scales the three worker work times the same way, using a coefficient
				// taken from a method call rather than a field.
				if ( RescueTeamLogicHelper.isShopItemPurchased( 2 ) )
				{
					GameContext.logicManager.setVariableValue(str_workTimeForWorker2k, (int)(TypeConvert.asFloat(GameContext.logicManager.getVariableDefaultValue(str_workTimeForWorker2k)) * GameConfig.ShopItem2Coeff() ));
					GameContext.logicManager.setVariableValue(str_workTimeForWorker3k, (int)(TypeConvert.asFloat(GameContext.logicManager.getVariableDefaultValue(str_workTimeForWorker3k)) * GameConfig.ShopItem2Coeff() ));
					GameContext.logicManager.setVariableValue(str_workTimeForWorker4k, (int)(TypeConvert.asFloat(GameContext.logicManager.getVariableDefaultValue(str_workTimeForWorker4k)) * GameConfig.ShopItem2Coeff() ));
				}
				else
				{
					GameContext.logicManager.setVariableValue(str_workTimeForWorker2k, TypeConvert.asInt(GameContext.logicManager.getVariableDefaultValue(str_workTimeForWorker2k)));
					GameContext.logicManager.setVariableValue(str_workTimeForWorker3k, TypeConvert.asInt(GameContext.logicManager.getVariableDefaultValue(str_workTimeForWorker3k)));
					GameContext.logicManager.setVariableValue(str_workTimeForWorker4k, TypeConvert.asInt(GameContext.logicManager.getVariableDefaultValue(str_workTimeForWorker4k)));
				}

				// Shop item 8 scales only the cave work time.
				if (RescueTeamLogicHelper.isShopItemPurchased(8))
				{
                    GameContext.logicManager.setVariableValue(str_workTimeCave, (int)(TypeConvert.asFloat(GameContext.logicManager.getVariableDefaultValue(str_workTimeCave)) * GameConfig.ShopItem8Coeff));
				}
				else
				{
					GameContext.logicManager.setVariableValue(str_workTimeCave, TypeConvert.asInt(GameContext.logicManager.getVariableDefaultValue(str_workTimeCave)));
				}
			}
        }
		
		protected override void onLevelUnLoadedHandler(LevelUnLoadedEvent anEvent)
		{
			// Hides the level UI once the base unload handling is done.
			base.onLevelUnLoadedHandler ( anEvent );
			showUI(false);
		}
	
		public override int getIntSourceConstant(string key)
		{
			// The four source-constant lookups pass straight through to GameConfig by name.
			return GameConfig.LookupIntByName(key);
		}
		
		public override float getFloatSourceConstant(string key)
        {
	        return GameConfig.LookupFloatByName(key);
        }
		
		public override bool getBoolSourceConstant(string key)
		{
			return GameConfig.LookupBoolByName(key);
		}
		
		public override Str getStrSourceConstant(string key)
        {
            return GameConfig.LookupStringByName(key);
        }


		public override BaseDialogWindow createDialogWindow()
		{
			// Dialogs open as popup windows using the hide tween builder; the last argument is
			// false.
			return GameContext.windowManager.openWindow<RescueTeamDialogWindow>(BaseBootManager.str_DataWindows_DialogScreen
				                                                        , WindowType.Popup
				                                                        , TweenFactory.BuildWindowHideTween, false);
		}

		/// <summary>
		/// Returns the target role's work-time coefficient from GameplayCoefficientsManager. An
		/// entity without bindings or without a descriptor gets 1.
		/// </summary>
		public override float getWorkTimeCoeff( ForwardingEntity targetEntity )
		{
			EntityBindings gameObjectDescriptor = targetEntity.GetComponent<EntityBindings>(EntityBindings.index);
			if ( gameObjectDescriptor != null )
			{
				if ( gameObjectDescriptor.myGameObjectDescriptor != null )
				{
					return GameplayCoefficientsManager.getTargetWorkTimeCoefficient( gameObjectDescriptor.myGameObjectDescriptor.getRole() );
				}
			}
			
			return 1f;
		}

		/// <summary>
		/// Dispatches navigation and level commands by their action string. Any string that starts
		/// with PLAY_LEVEL_ plays the level named by the rest of the string; strings that match
		/// nothing are ignored.
		/// </summary>
		private void onActionEvent(ActionEvent evt)
		{
			switch (evt.ACTION)
			{
				case "REPLAY_LEVEL":
					replayLevel();
					break;

				case "PLAY_NEXT_LEVEL":
					playNextLevel();
					break;

				case "REPLAY_LEVEL_WITH_CONFIRMATION":
				{
					// Restarts only after the player confirms. The action delegate calls
					// replayLevel, and cancelling does nothing further.
					ConfirmationWindowMesh confirmationWindow = GameContext.windowManager.openWindowWithFog<ConfirmationWindowMesh>(GameSettings.ConfirmationWindowPath(), WindowType.System);
					confirmationWindow.setFirstText("%RESTART_LEVEL?%");
					confirmationWindow.setActionButtonText("%YES_BTN%");
					confirmationWindow.setCancelButtonText("%NO_BTN%");
					confirmationWindow.setActionDelegate(delegate
					{
						replayLevel();
					});
					break;
				}

				case "PAUSE_GAME":
					// The pause check refuses while the achievement tooltip is active, so the
					// tooltip is cancelled first.
					if ((myAchieveFoundTooltip != null) && myAchieveFoundTooltip.isActive())
					{
						myAchieveFoundTooltip.cancelShow();
					}
					openPauseMenu();
					break;

				case "GOTO_EXTRA_MAP_FROM_LOBBY":
				case "GOTO_EXTRA_MAP":
					// Stores the extra map as the last map entered. The map comic plays only once
					// per profile and is skipped in debug mode when ShowComicsAndDialogs is false.
					// The flag is set only after the briefing finishes.
					GameContext.userProfile.putStringValue(SystemStrings.str_lastMapEntered.String, str_DataWindows_mapExtra.String);
					if (GameContext.userProfile.hasFlagValue("EXTRA_MAP_COMICS_PLAYED", false) || (GameSettings.DebugMode() && !DebugConfig.getBool("ShowComicsAndDialogs", true)))
					{
						GameContext.levelManager.loadLevelOrWindow(str_DataWindows_mapExtra, 0);
					}
					else
					{
						loadAndRunBriefing(Str.create("MapExtra"), delegate
						{
							GameContext.userProfile.putBoolValue("EXTRA_MAP_COMICS_PLAYED", true);
							GameContext.levelManager.loadLevelOrWindow(str_DataWindows_mapExtra, 0);
						});
					}
					break;

				case "GOTO_MAP_FROM_LOBBY":
				case "GOTO_MAP":
					// Works like the extra map case but with its own comic flag and the normal map
					// path.
					GameContext.userProfile.putStringValue(SystemStrings.str_lastMapEntered.String, str_DataWindows_map.String);
					if (GameContext.userProfile.hasFlagValue("MAP_COMICS_PLAYED", false) || (GameSettings.DebugMode() && !DebugConfig.getBool("ShowComicsAndDialogs", true)))
					{
						GameContext.levelManager.loadLevelOrWindow(str_DataWindows_map, 0);
					}
					else
					{
						loadAndRunBriefing(Str.create("Map"), delegate
						{
							GameContext.userProfile.putBoolValue("MAP_COMICS_PLAYED", true);
							GameContext.levelManager.loadLevelOrWindow(str_DataWindows_map, 0);
						});
					}
					break;

				case "RETURN_TO_MAP":
					// Reloads whichever map path a GOTO_* case last stored in the profile.
					GameContext.levelManager.loadLevelOrWindow(GameContext.userProfile.getStringValue(SystemStrings.str_lastMapEntered.String), 0);
					break;

				case "GOTO_DEBUG_MAP":
					GameContext.userProfile.putStringValue(SystemStrings.str_lastMapEntered.String, str_DataWindows_debugMap.String);
					GameContext.levelManager.loadLevelOrWindow(str_DataWindows_debugMap, 0);
					break;

				case "GOTO_MENU":
					// The menu variant follows the edition, matching the two main menu paths the
					// load listener checks for.
					if (GameSettings.CollectorsEdition())
					{
						GameContext.levelManager.loadLevelOrWindow(str_DataWindows_mainMenuCollector, 0);
					}
					else
					{
						GameContext.levelManager.loadLevelOrWindow(str_DataWindows_mainMenuStandard, 0);
					}
					break;

				case "GOTO_EVIDENCE":
					GameContext.windowManager.openWindowWithShadingTween<EvidenceWindow>(str_DataWindows_evidence, WindowType.System, true);
					break;

				case "GOTO_CRIMINAL_TAGS":
					GameContext.windowManager.openWindowWithShadingTween<CriminalTagsWindow>(str_DataWindows_criminalTags, WindowType.System, true);
					break;

				case "GOTO_OPTIONS":
					openOptionsWindow();
					break;

				case "GOTO_ACHIEVES":
					GameContext.windowManager.openWindowWithFog<AchievesWindow>(str_DataWindows_achieves, WindowType.System, TweenFactory.BuildWindowShowTween);
					break;

				case "GOTO_SCIENCE":
					GameContext.windowManager.openWindowWithShadingTween<ShopWindow>(str_DataWindows_ShopBox, WindowType.System, true);
					break;

				case "GOTO_AUTHORS":
					openAuthorsWindow();
					break;

				case "EXTRA_WINDOW":
					// The level-guide setting picks which of the two extra box assets opens.
					if (GameConfig.ShowLevelGuides)
					{
						GameContext.windowManager.openWindowWithShadingTween<ExtraBoxWindow>(str_DataWindows_ExtraBox, WindowType.System, true);
					}
					else
					{
						GameContext.windowManager.openWindowWithShadingTween<ExtraBoxWindow>(str_DataWindows_ExtraBox1, WindowType.System, true);
					}
					break;

				case "CHANGE_PLAYER":
					openChangePlayerWindow();
					break;

				default:
					// Example: "PLAY_LEVEL_12" calls playLevel("12"). The prefix must be at index
					// 0, so a string that only contains it elsewhere is ignored.
					if (evt.ACTION.IndexOf("PLAY_LEVEL_") == 0)
					{
						playLevel(evt.ACTION.Substring("PLAY_LEVEL_".Length));
					}
					break;
			}
		}
	}

}
