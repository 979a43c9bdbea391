/*
 * Shows the guide for one level: a label and title, earned stars, and in time mode the three-star
 * and best times. It also shows a scrollable item with numbered hint lines, the level image and
 * the level's resource amounts. Paging calls setup with the neighbouring level number. The item is
 * built twice: the first pass only measures the wrapped text height. The layout is then rebuilt
 * with that height, and the second pass fills the image and resources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ni.ui;
using ni.core;
using ni.utils.str;
using ni.utils.calc;
using ni.game.based.text;
using ni.game.logic;
using ni.utils.math;
using ni.animation.mesh;
using ni.game.based;
using ni.game.based.ui;
using Tweening;
using App;

namespace rescueteam.ui.extra
{
	public class LevelGuideWindow : UIWindowBase
	{
		//------------------------------------------------------------------------
		private DataModel myGameDataModel;
		//------------------------------------------------------------------------
		private NISlideAreaNew slider;
		//------------------------------------------------------------------------
		private static readonly Str str_DataWindows_ExtraBoxLevelGuide = Str.create("Data/Windows/ExtraBoxLevelGuide");
		/// <summary>
		/// Prefab for the in-level variant; openWindow picks it when isOnLevel is true.
		/// </summary>
		private static readonly Str str_DataWindows_ExtraBoxLevelGuideOnLevel = Str.create("Data/Windows/ExtraBoxLevelGuideOnLevel");
		/// <summary>
		/// Height reserved for the level image; the item height is this plus the measured text
		/// height.
		/// </summary>
		private const float ImageSize = 7.1f;
		//------------------------------------------------------------------------
		public void setup(int levelNumber)
		{
			// Levels past LevelsNumber are extra levels and are numbered from 1 in the texts. With
			// 60 regular levels, level 62 shows as extra level 2.
			if(levelNumber > GameSettings.LevelsNumber())
			{
				setTextAsIs("levelGuideLabel", GameContext.locale.Localize("%extra_level_guide_label%").Replace("{}", (levelNumber - GameSettings.LevelsNumber()).ToString()));
				setText("secondTitleText", string.Format(GameContext.locale.LocalizeKey(Str.create("%level_number%")), levelNumber - GameSettings.LevelsNumber()));
			}
			else
			{
				setTextAsIs("levelGuideLabel", GameContext.locale.Localize("%level_guide_label%").Replace("{}", levelNumber.ToString()));
				setText("secondTitleText", string.Format(GameContext.locale.LocalizeKey(Str.create("%level_number%")), levelNumber));
			}

			setupNavigationButtons(levelNumber);
			
			Str locationName = GameContext.gameMode();
			// Stars are stored per mode and level; star i is shown when i < starsAmount, so 2
			// stars shows Star0 and Star1.
			int starsAmount = GameContext.userProfile.getIntValue(locationName?.ToString() + "_STARS_LEVEL_" + levelNumber);
			for (int i = 0; i < 3; i++)
			{
				getChildByName<MeshAnimatorObject>("Star" + i).setActive(i < starsAmount);
			}
			
			if(GameContext.isTimeMode())
			{
				if(myGameDataModel == null)
				{
					myGameDataModel = GameContext.getApp().getGameDataModel();
					myGameDataModel.readStartData();
				}

				LevelData levelData = myGameDataModel.getLevelData(levelNumber);
				int threeStarLevelTime = 0;
				if(levelData != null) 
				{
					// ThreeStarsLevelTime is turned into milliseconds one unit lower for display.
					// A value of 90 gives 89000, shown as 01:29. Newbie mode then adds its extra
					// time, and a missing level record leaves 0.
					threeStarLevelTime = (levelData.ThreeStarsLevelTime - 1) * 1000;
					if(GameContext.gameMode() == RescueTeamStrings.str_newbie)
					{
						threeStarLevelTime += GameConfig.NewbieMode3StarsExtraTime;
					}
				}
				setTextAsIs("3starsTime", StringUtils.millisecondsToMMSSTimeString(threeStarLevelTime));
				
				int bestTime = GameContext.userProfile.getIntValue(locationName?.ToString() + "_BEST_TIME_LEVEL_" + levelNumber);
				setTextAsIs("yourTime", StringUtils.millisecondsToMMSSTimeString(bestTime));
			}
			else
			{
				// Outside time mode all four time labels are hidden; each is null-checked so a
				// layout without one still works.
				TextObjectTMP threeStarsTimeLabel = getChildByName<TextObjectTMP>("3starsTimeLabel");
				if(threeStarsTimeLabel != null) threeStarsTimeLabel.setActive(false);
			
				TextObjectTMP threeStarsTime = getChildByName<TextObjectTMP>("3starsTime");
				if(threeStarsTime != null) threeStarsTime.setActive(false);
			
				TextObjectTMP yourTimeLabel = getChildByName<TextObjectTMP>("yourTimeLabel");
				if(yourTimeLabel != null) yourTimeLabel.setActive(false);
			
				TextObjectTMP yourTime = getChildByName<TextObjectTMP>("yourTime");
				if(yourTime != null) yourTime.setActive(false);
			}
			slider = getChildByName<NISlideAreaNew>("LevelGuideSlideArea");
			slider.resetContent();
			IGridLayout layout = slider.getContentContainer();
			layout.setGridItemTemplate("Data/Windows/ExtraPassingLevel");
			layout.setParameters(1, 0, 0.1f, 0.1f);
			
			
			// Collects hint keys "%level_guide_N_1%", "_2" and so on until the first missing key,
			// so a gap ends the list. Each line gets a bold number, and numbers below 10 get two
			// extra spaces to line up with two-digit ones. Keys 1 and 2 present with 3 missing
			// give two lines.
			int guideIndex = 1;
			ISceneObjectProvider textsProvider = GameContext.locale;
			string totalText = string.Empty;
			while(true)
			{
				Str textKey = Str.create("%level_guide_" + levelNumber + "_" + guideIndex + "%");
				if(!textsProvider.HasKey(textKey))
				{
					break;
				}
				totalText = totalText + "<b>" + guideIndex + ".</b> ";
				if(guideIndex < 10)
				{
					totalText += "  ";
				}
				totalText = totalText + textsProvider.LocalizeKey(textKey) + "\n";
                guideIndex++;
			}
			
			
			// The first pass measures the text; setGuidText then rebuilds the layout with the
			// right height.
			layout.setup(1, (int id, IWindowControl control) =>
			{
				setGuidText(levelNumber, control, totalText, layout, true);
			});
	 		
			slider.setWheelEnabled(true);
		}
		//------------------------------------------------------------------------
		private void setGuidText(int levelNumber, IWindowControl control, string totalText, IGridLayout layout, bool setNewSize)
		{
            BaseObject windowControl = (BaseObject)control;
            
			TextObjectTMP guidText = windowControl.getChildByName<TextObjectTMP>("guide_txt");
			guidText.setText(totalText);

            if (setNewSize)
            {
				slider.resetContent();
				layout.setGridItemTemplate("Data/Windows/ExtraPassingLevel");
				layout.setParameters(1, 0, 0.1f, 0.1f);
				
                layout.setItemHeight(ImageSize + guidText.getWindowHeight());
				
				layout.setup(1, (int id, IWindowControl itemControl) =>
				{
					setGuidText(levelNumber, itemControl, totalText, layout, false);
				});
                
                return;
			}
            
            MeshAnimatorObject levelLogo = windowControl.getChildByName<MeshAnimatorObject>("LevelLogo");
            if(levelLogo != null)
            {
				levelLogo.setMesh(Str.create("extraguide" + levelNumber));
                correctStencilMask(levelLogo.myMeshAnimator);
            }

            // The data model is reread on every fill, separately from the start data read in
            // setup.
            DataModel dataModel = GameContext.getApp().getGameDataModel();
            dataModel.readData();
            LevelData levelData = dataModel.getLevelData(levelNumber);

            List<CalcVarBase> resources = GameContext.logicManager.getVariables(SystemStrings.str_resource);
			// Each resource variable is placed in the slot given by its order, e.g. order 2 uses
			// resourceIcon2 and resourceText2. A negative order or a missing slot skips the
			// resource, and a missing level value shows 0.
			for (int resourceCounter = 0;resourceCounter<resources.Count;resourceCounter++)
			{
			    Str resourceName = resources[resourceCounter].getName();
			    int resourceOrder = GameContext.getApp().getGameDataModel().getResourceOrder(resourceName);
			    if (resourceOrder >= 0)
			    {
                    MeshAnimatorObject resourceIcon = windowControl.getChildByName<MeshAnimatorObject>("resourceIcon" + resourceOrder);
                    TextObjectTMP resourceText = windowControl.getChildByName<TextObjectTMP>("resourceText" + resourceOrder);
                    if (resourceText != null && resourceIcon != null)
                    {
                        resourceIcon.setMesh(LogicHelper.getIconName(resourceName));
                        correctStencilMask(resourceIcon.myMeshAnimator);
						int variableValue = 0;
						object val = levelData.getVariableValue(resourceName);
						if(val != null)
						{
							variableValue = TypeConvert.asInt(val);
						}
                        resourceText.setTextAsIs(StringUtils.formatInt(variableValue));
                    }
                }                
            }
        }
		//------------------------------------------------------------------------
        static void correctStencilMask(MeshAnimator meshAnimator)
        {
            meshAnimator.rendererHolder.StencilMask = 255;
            meshAnimator.rendererHolder.StencilComp = 3;
            meshAnimator.rendererHolder.updateShader();
        }
		//------------------------------------------------------------------------
		private void setupNavigationButtons(int levelNumber)
		{
			NIButtonMesh leftButton = getChildByName<NIButtonMesh>("LeftButton");
			NIButtonMesh rightButton = getChildByName<NIButtonMesh>("RightButton");
			
			// Buttons are only rebound when both exist; old listeners are removed because every
			// page turn calls setup again.
			if(leftButton != null && rightButton != null)
			{
				leftButton.removeAllListeners();
				rightButton.removeAllListeners();
				
				leftButton.setEnabled(levelNumber > 1);
				leftButton.addListener((NIButtonBaseMesh b) => {
					int index = levelNumber - 1;
					setup(index);
				});
			
				// Right stays enabled while below the combined regular plus extra level count. It
				// also needs the level already passed, or debug and cheat mode together. With
				// firstNotPassedLevel 5, level 4 can page forward and level 5 cannot.
				rightButton.setEnabled(levelNumber < GameSettings.LevelsNumber() + GameSettings.ExtraLevelsNumber() &&
				(levelNumber < LogicHelper.getFirstNotPassedLevel() ||
				(GameSettings.DebugMode() && GameSettings.CheatMode())));
				
				rightButton.addListener((NIButtonBaseMesh b) => {
					int index = levelNumber + 1;
					setup(index);
				});
			}
		}
		//------------------------------------------------------------------------
		public static LevelGuideWindow openWindow(bool isOnLevel = false)
		{
			// Both variants open the same window class from different prefabs with fog and the
			// standard show tween.
			if(isOnLevel)
			{
				return GameContext.windowManager.openWindowWithFog<LevelGuideWindow>(str_DataWindows_ExtraBoxLevelGuideOnLevel, WindowType.System, TweenFactory.BuildWindowShowTween);
			}
			else
			{
				return GameContext.windowManager.openWindowWithFog<LevelGuideWindow>(str_DataWindows_ExtraBoxLevelGuide, WindowType.System, TweenFactory.BuildWindowShowTween);
			}
		}
		//------------------------------------------------------------------------
		protected override void setBackButtonPosition()
		{
			RescueTeamUIHelper.setLeftBottomButtonPosition(myBackButtonMesh);
		}
		//------------------------------------------------------------------------
	}
}
