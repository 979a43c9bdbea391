/*
 * A radial context menu shown over an entity when a FeaturesMenuEvent with myIsShow arrives. It
 * builds one button per feature the current level allows, sets them in an arc above the entity,
 * removes the entity's collider while open, and plays a drop-in tween. A left click while the menu
 * is open schedules a 400 ms job that hides it, restores the collider and frees the buttons.
 * Hiding fires a FeaturesMenuEvent with myIsShow false for the target. A button click sets up and
 * hides the main window's level info popup before running its feature's actions.
 */
using System.Collections.Generic;
using EditorEvents;
using Audio;
using Tweening;
using Editor;
using Collections;
using UnityEngine;
using ni.ui;
using ni.utils.str;
using ni.game.based;
using ni.game.based.ui;
using ni.utils.math;
using ni.game.logic;
using ni.game.logic.features;

namespace rescueteam.ui
{
	public class LevelMenuPopup : UIWindowBase
	{
		/// <summary>
		/// The entity whose collider is removed while the menu is open; freeTargetEntity restores
		/// the collider and clears this field.
		/// </summary>
		private ForwardingEntity myTargetEntity = null;
		
		private List<MenuButtonComponent> myMenuButtons;
		
		/// <summary>
		/// The pending close job; while it is set, further clicks do not schedule another one.
		/// </summary>
		private ScheduledJob myCloseJob = null;
		
		protected override void onCreated()
		{
			base.onCreated();
			
			myMenuButtons = new List<MenuButtonComponent>();
			
			listenEvents<FeaturesMenuEvent>(delegate(FeaturesMenuEvent evt)
			{
				if (evt.myIsShow)
				{
					// A menu that is already open is closed first, which fires its hide event for
					// the old target, before the menu is rebuilt.
					if (isActiveDeeply())
					{
						_hide();
					}
					
					LevelObject level = LevelObject.getLevelObject();
					if (level != null && level.isCompleted())
					{
						return;
					}
					
					freeTargetEntity();
					freeMenuButtons();
					// If no button passes the filters, nothing is shown and no target is kept.
					if (!loadButtons(evt))
					{
						return;
					}
					
					if (evt.myEntity != null)
					{
						myTargetEntity = evt.myEntity;
						
						MeshAnimationComponent tile = myTargetEntity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
						Vector3 pos = myTargetEntity.GetComponent<ObjectTransform>(ObjectTransform.index).GetRoundedPosition();
						
						if (tile != null && tile.Animator() != null)
						{
							Bounds bounds = tile.Animator().calculateFrameAABB();
							// Places the popup at the entity's rounded position, raised by the top
							// of its current frame bounds.
							transform.position = new Vector3(pos.x, pos.y + bounds.max.y, pos.z);
							tile.Animator().removeCollider();
						}
					}
					
					GameContext.audioManager.playSound("ui/button", false, 3);
					
					showNow();
					ITweener scaleTween = TweenFactory.BuildTransformDropTween(transform, false, 0.5f);
					scaleTween.Rewind();
					TweenManager.addTween(scaleTween);
				}
			});
			
			listenEvents<MouseClickEvent>(delegate(MouseClickEvent evt)
			{
				if (evt.isLeftButtonClick && myCloseJob == null)
				{
					if (isActiveDeeply())
					{
						myCloseJob = GameContext.jobProcessor.Schedule(400, delegate()
						{
							_hide();
							freeTargetEntity();
							freeMenuButtons();
						}, "HideMenuPopupJob", false, 0);
					}
				}
			});
			
		}
		
		private void _hide()
		{
			// Cancels any pending close job and fires the hide event while myTargetEntity still
			// holds the target, before the callers free it.
			cancelHideMenuPopupJob();
			hideNow();
			GameContext.eventRouter.fireEvent<FeaturesMenuEvent>(new FeaturesMenuEvent(null, myTargetEntity, false));
		}
		
		
		private void freeTargetEntity()
		{
			if (myTargetEntity != null)
			{
				MeshAnimationComponent tile = myTargetEntity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
				if (tile != null && tile.Animator() != null)
				{
					tile.Animator().addCollider(null);
				}
				myTargetEntity = null;
			}
		}
		
		private void freeMenuButtons()
		{
			for (int i = 0; i < myMenuButtons.Count; i++)
			{
				myMenuButtons[i].free();
			}
			
			myMenuButtons.Clear();
		}
		
		public void cancelHideMenuPopupJob()
		{
			if (myCloseJob != null)
			{
				GameContext.jobProcessor.Cancel(myCloseJob);
				myCloseJob = null;
			}
		}
		
		private bool loadButtons(FeaturesMenuEvent showFeaturesMenuEvent)
		{
			bool result = false;
			
			ActionList<FeatureBase> features = showFeaturesMenuEvent.myFeaturesMenuFeature.getFeaturesInMenu();
			
			LevelObject level = LevelObject.getLevelObject();
			
			// Walks the features from last to first, so the buttons are laid out in reverse list
			// order.
			for (int i = features.size() - 1; i >= 0; i--)
			{
				FeatureBase feature = features.get(i);
				
				if (level != null && feature.getMinLevel() <= level.getLevelNum() &&
					feature.checkSwitchVar() &&
					feature.checkRepeatsVar())
				{
					
					MenuButtonComponent menuButton = MenuButtonComponent.getOrCreate(feature);
					
					menuButton.setListener(delegate (NIButtonBaseMesh btn)
					{
					    // Removing the listeners first lets one button run its feature's actions
					    // only once.
					    menuButton.removeAllListeners();
					        
					    RescueTeamBootManager.myLevelMainUIWindow.RescueTeamLevelInfoPopup.setPopupType();
					    RescueTeamBootManager.myLevelMainUIWindow.RescueTeamLevelInfoPopup.requeueUpdate();

					    if (RescueTeamBootManager.myLevelMainUIWindow.RescueTeamLevelInfoPopup.myType == ni.ui.LevelInfoPopup.LevelInfoPopupType.NotEnoughResourcesAndWorkers)
					    {
					        RescueTeamBootManager.myLevelMainUIWindow.RescueTeamLevelInfoPopup.hidePopup(false, GameConfig.MenuButtonInfoPopupHideTimeout);
					    }
					    else
					    {
					        RescueTeamBootManager.myLevelMainUIWindow.RescueTeamLevelInfoPopup.hidePopup(false, 0);
					    }

					    feature.doActions(showFeaturesMenuEvent.myEntity, null);
					});
					
					menuButton.setActive(true);
					menuButton.initialize(feature, showFeaturesMenuEvent.myEntity);
					
					myMenuButtons.Add(menuButton);
					
				}
			}
			
			//magic constants
			float magicR = 1.2f;
			// The buttons are spaced 45 degrees apart on a circle of radius 1.2 around Vector3.up
			// (AngleAxis takes degrees). The start is -22 times (count - 1): three buttons sit at
			// -44, 1 and 46 degrees, close to centred. Positions are rounded to two decimals.
			float magicAngle = -22 * (myMenuButtons.Count - 1);
			float magicRadians = 45;
			
			for (int i = 0; i < myMenuButtons.Count; i++)
			{
				MenuButtonComponent button = myMenuButtons[i];
				Vector3 point = Quaternion.AngleAxis(i * magicRadians + magicAngle, Vector3.forward) * Vector3.up * magicR;
				addChild(button, new Vector3(NIMathUtils.roundXdigits(point.x, 2), NIMathUtils.roundXdigits(point.y, 2), 0f), false);
			}
			
			result = myMenuButtons.Count > 0;
			
			return result;
		}

		protected override void onShow()
		{
		    // Opening the menu hides the level info popup at once.
		    RescueTeamBootManager.myLevelMainUIWindow.RescueTeamLevelInfoPopup.hidePopup(true, -1);
		}

		protected override void onHide()
		{
		}
	}
}
