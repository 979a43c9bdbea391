/*
 * Provides pooled menu buttons for features, one instance per feature icon name, kept in a static
 * dictionary and parented under a shared holder object created on first use. onCreated records
 * normal and pressed positions for the button and its icon, looks up six resource slots, and ties
 * the window's entity to the icon's animator so the hover info popup has an entity to describe.
 * initialize attaches the feature to that entity's descriptor and, for most icons, schedules a job
 * that switches the button mesh according to whether the feature can act. free cancels that job,
 * puts the button back under the holder, resets it to Up and hides it.
 */
using App;
using Audio;
using Editor;
using EditorEvents;
using ni.game.based;
using ni.game.based.ui;
using ni.game.logic;
using ni.game.logic.features;
using ni.ui;
using ni.utils.str;
using System.Collections.Generic;
using Tweening;

namespace rescueteam.ui
{
	class MenuButtonComponent : UIWindowBase
	{
		private static readonly Str str_MenuButtonComponentPath = Str.create("Data/Windows/LevelMenuPopupButton");
		/// <summary>
		/// Cache keyed by icon name; getOrCreate returns the same instance for the same icon, so
		/// features that share an icon share one button.
		/// </summary>
		private static readonly Dictionary<Str, MenuButtonComponent> myMenuButtonComponentsDictionary = new Dictionary<Str, MenuButtonComponent>();

		/// <summary>
		/// Created by the first getOrCreate that needs it and added to the game context; free moves
		/// buttons back under it.
		/// </summary>
		private static BaseObject myMenuButtonComponentsHolder;

		private NIButtonMesh myButtonMesh = null;
		private UnityEngine.Vector3 myButtonMeshOriginalPosition = UnityEngine.Vector3.zero;
		private UnityEngine.Vector3 myButtonMeshPressedPosition = UnityEngine.Vector3.zero;
		private MeshAnimatorObject myButtonIcon = null;
		private UnityEngine.Vector3 myButtonIconOriginalPosition = UnityEngine.Vector3.zero;
		private UnityEngine.Vector3 myButtonIconPressedPosition = UnityEngine.Vector3.zero;

		private readonly MeshAnimatorObject[] myResIcons = new MeshAnimatorObject[MenuButtonComponent.maxResourcesInLineCount];
		private readonly ni.game.based.text.TextObjectTMP[] myResMults = new ni.game.based.text.TextObjectTMP[MenuButtonComponent.maxResourcesInLineCount];
		private readonly ni.game.based.text.TextObjectTMP[] myResCounts = new ni.game.based.text.TextObjectTMP[MenuButtonComponent.maxResourcesInLineCount];

		private FeatureBase myFeature = null;

		private static readonly Str str_gmbtn0 = Str.create("gmbtn0");
		private static readonly Str str_gmbtn1 = Str.create("gmbtn1");
		private static readonly Str str_gmbtn2 = Str.create("gmbtn2");
		private static readonly Str str_gmbtn3 = Str.create("gmbtn3");
		private static readonly Str str_gmico5 = Str.create("gmico5");
		private static readonly Str str_gmico6 = Str.create("gmico6");
		private const int maxResourcesInLineCount = 6;

		protected override void onCreated()
		{
			myButtonMesh = getChildByName<NIButtonMesh>("Button");
			myButtonMeshOriginalPosition = myButtonMesh.transform.localPosition;
			// Pressed positions sit 0.02 lower in local y, e.g. y 0.5 becomes 0.48; the button and
			// its icon move together.
			myButtonMeshPressedPosition = new UnityEngine.Vector3(myButtonMeshOriginalPosition.x, myButtonMeshOriginalPosition.y - 0.02f, myButtonMeshOriginalPosition.z);
			myButtonIcon = getChildByName<MeshAnimatorObject>("ButtonIcon");
			myButtonIconOriginalPosition = myButtonIcon.transform.localPosition;
			myButtonIconPressedPosition = new UnityEngine.Vector3(myButtonIconOriginalPosition.x, myButtonIconOriginalPosition.y - 0.02f, myButtonIconOriginalPosition.z);

			for (int ic = 0; ic < maxResourcesInLineCount; ++ic)
			{
				myResIcons[ic] = getChildByName<MeshAnimatorObject>("ResIcon" + ic);
				myResMults[ic] = getChildByName<ni.game.based.text.TextObjectTMP>("ResMultText" + ic);
				myResCounts[ic] = getChildByName<ni.game.based.text.TextObjectTMP>("ResCount" + ic);
			}

			{
				// Points the entity's animation and renderer components at the button icon and
				// gives it a new descriptor, which initialize later fills with the feature and
				// names.
				MeshAnimationComponent represents = getEntity().GetComponent<MeshAnimationComponent>(GameContext.entityEngine.getComponentKey<MeshAnimationComponent>());
				represents.setAnimator(myButtonIcon.myMeshAnimator);
				getEntity().GetComponent<RendererComponent>(RendererComponent.index).rendererHolder = represents.Animator().rendererHolder;
				getEntity().GetComponent<EntityBindings>(GameContext.entityEngine.getComponentKey<EntityBindings>()).myGameObjectDescriptor = new GameObjectDescriptor();
				TransformDataComponent.SetBaseObject(myButtonIcon.myMeshAnimator);
			}

			if (myButtonMesh != null)
			{
				// On every state change the icon frame and tint are refreshed; the down state then
				// moves both meshes to their pressed positions and every other state restores the
				// originals.
				myButtonMesh.addOnSetStateDelegate(delegate (NIButtonStates previousState, NIButtonStates currentState)
				{
					updateButtonIcon();

					if (currentState == NIButtonStates.down)
					{
						myButtonMesh.transform.localPosition = myButtonMeshPressedPosition;
						myButtonIcon.transform.localPosition = myButtonIconPressedPosition;
					}
					else
					{
						myButtonMesh.transform.localPosition = myButtonMeshOriginalPosition;
						myButtonIcon.transform.localPosition = myButtonIconOriginalPosition;
					}
				});

				myButtonMesh.addOnHoverEnterDelegate(delegate
				{
					// Hovering shows the level info popup for this button's entity at the button's
					// world position.
					RescueTeamBootManager.myLevelMainUIWindow.RescueTeamLevelInfoPopup.showPopup(getEntity(), myButtonMesh.transform.position, GameConfig.MenuButtonInfoPopupShowTimeout);
					FrameUpdater.playHoverSound();
				});

				myButtonMesh.addOnHoverLeaveDelegate(delegate
				{
					RescueTeamBootManager.myLevelMainUIWindow.RescueTeamLevelInfoPopup.hidePopup(false, GameConfig.MenuButtonInfoPopupHideTimeout);
				});
			}
		}

		public static MenuButtonComponent getOrCreate(FeatureBase feature)
		{
			MenuButtonComponent component;
			Str iconName = feature.getIconName();
			if (myMenuButtonComponentsDictionary.ContainsKey(iconName))
			{
				component = myMenuButtonComponentsDictionary[iconName];
			}
			else
			{
				component = GameContext.windowManager.createAsControl<MenuButtonComponent>("MenuButtonComponent");
				component.loadFromFile(str_MenuButtonComponentPath);

				// gmico5 and gmico6 get a fixed button mesh and skip the periodic update; every
				// other icon starts on gmbtn0 and is later switched by updateButtonRes.
				if (iconName == str_gmico5)
				{
					component.setButtonResource(str_gmbtn1);
					component.myIsNeedButtonResUpdate = false;
				}
				else if (iconName == str_gmico6)
				{
					component.setButtonResource(str_gmbtn0);
					component.myIsNeedButtonResUpdate = false;
				}
				else
				{
					component.setButtonResource(str_gmbtn0);
				}

				component.setButtonIcon(iconName);
				myMenuButtonComponentsDictionary.Add(iconName, component);

				if (myMenuButtonComponentsHolder == null)
				{
					myMenuButtonComponentsHolder = BaseObject.createObject<BaseObject>(null, true);
					myMenuButtonComponentsHolder.name = "MenuButtonComponentsHolder";

					GameContext.addObject(myMenuButtonComponentsHolder);
				}

				myMenuButtonComponentsHolder.addChild(component);
			}

			return component;
		}

		public void free()
		{
			// Cancelling first stops the job from changing the mesh of a hidden, pooled button.
			GameContext.gameplayProcessor.Cancel(myButtonResUpdater);

			// Moves the button back under the shared holder so a later getOrCreate can reuse it.
			myMenuButtonComponentsHolder.addChild(this);

			myButtonMesh.setState(NIButtonStates.Up);
			setActive(false);
		}

		/// <summary>
		/// Set to false by getOrCreate for gmico5 and gmico6 before initialize reads it.
		/// </summary>
		bool myIsNeedButtonResUpdate = true;
		public void initialize(FeatureBase feature, ForwardingEntity targetEntity)
		{
			myFeature = feature;

			ForwardingEntity entity = getEntity();
			entity.GetComponent<ObjectTransform>(ObjectTransform.index).SetPosition(transform.position);
			GameObjectDescriptor descriptor = entity.GetComponent<EntityBindings>(EntityBindings.index).myGameObjectDescriptor;
			descriptor.addFeature(feature);
			entity.GetComponent<ObjectTransform>(ObjectTransform.index).SetPosition(transform.position);

			// The descriptor takes its name from the target's animator when it has one; the
			// localized name always comes from the feature.
			MeshAnimationComponent represented = targetEntity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
			if (represented != null)
			{
				descriptor.setName(represented.Animator().getName());
			}

			descriptor.setLocalizedName(feature.getPresentationName());

			updateButtonIcon();
			// Applies the mesh once at once, then again through a job scheduled with 1000.
			if (myIsNeedButtonResUpdate)
			{
				updateButtonRes();

				myButtonResUpdater = GameContext.gameplayProcessor.Schedule(1000, delegate
				{
					updateButtonRes();
				}
				, "ButtonResUpdaterJob");
			}
		}

		private void updateButtonRes()
		{
			if (myFeature.canDoActions())
			{
				// The mesh is set only when it differs, so a tick with no change leaves the button
				// mesh alone.
				if (myButtonMesh.getResName() != str_gmbtn2)
				{
					setButtonResource(str_gmbtn2);	// включаем подсветку кнопок
				}
			}
			else
			{
				if (myButtonMesh.getResName() != str_gmbtn3)
				{
					setButtonResource(str_gmbtn3);	// выключаем подсветку кнопок
				}
			}
		}

		private void setButtonIcon(Str resName)
		{
			myButtonIcon.setMesh(resName);
			updateButtonIcon();
		}

		private void setButtonResource(Str resName)
		{
			myButtonMesh.setMesh(resName);
			updateButtonIcon();
		}

		public void updateButtonIcon()
		{
			if ((myButtonIcon != null) && (myButtonMesh != null))
			{
				// The icon copies the button's current frame, and hover raises the third tint
				// component to 0.3 while other states keep it at 0.
				myButtonIcon.setFrame(myButtonMesh.getFrame());

				if (myButtonMesh.getCurrentState() == NIButtonStates.hover)
				{
					myButtonIcon.myMeshAnimator.rendererHolder.setHSBA(new UnityEngine.Vector4(0, 0, 0.3f, 1));
				}
				else
				{
					myButtonIcon.myMeshAnimator.rendererHolder.setHSBA(new UnityEngine.Vector4(0, 0, 0, 1));
				}

				myButtonIcon.myMeshAnimator.rendererHolder.updateShader();
			}
		}

		public void setListener(NIButtonBaseMesh.onButtonPressed listener)
		{
			// Clears earlier listeners so a reused button calls only the listener of its current
			// use.
			myButtonMesh.removeAllListeners();
			myButtonMesh.addListener(listener);
		}

		public void removeAllListeners()
		{
			myButtonMesh.removeAllListeners();
		}

		private ScheduledJob myButtonResUpdater;
	}
}
