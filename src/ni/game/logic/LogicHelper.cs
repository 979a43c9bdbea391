/*
 * Static helpers that read and write level progress through user profile flags, keyed by the game
 * mode name plus a suffix, and that query named variables held by the global and per-level logic
 * managers. Extra mode is a flag variable on the global manager. Most progress queries branch on
 * it and choose between standard and extra profile keys. writeLevelInfoToProfile stores completion
 * flags, play counts and best times, which getLevelToPlay, the first-not-passed scans and the
 * passed-level count read back. Other helpers resolve resource icons, level three-star times,
 * tutorial script permission and window darkening.
 */
using System;
using System.Collections.Generic;

using ni.manuscript;
using ni.ui;
using ni.serialization;
using ni.game.based;
using ni.game.based.text;
using ni.game.gameresources;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;

using Tweening;

using UnityEngine;

namespace ni.game.logic
{
	public static class LogicHelper
	{
		/// <summary>
		/// Property name that getLevel3StarsTime looks up in a level file's properties block.
		/// </summary>
		public static readonly Str str_3stars_level_time = Str.create("3stars.level.time");

		/// <summary>
		/// Cache for getMainResourcesNames, which stays null until that method is first called.
		/// </summary>
		private static List<Str> _mainResourcesNamesList;

		//--------------------------------------------------
		public static void setExtraMode(bool mode)
		{
			// Stored as 1 or 0 because isExtraMode parses the value back and treats any nonzero
			// integer as true.
			GameContext.globalLogicManager.setVariableValue(SystemStrings.str_extraModeFlag, mode? 1 : 0);
		}
		
		//--------------------------------------------------
		public static bool isExtraModeAvailable()
		{
			bool result = GameSettings.CollectorsEdition();
			if (result)
			{
				// Completing the last standard level is required unless debug and cheat modes are
				// both on; if either one is off, the profile flag decides.
				if (!GameSettings.DebugMode() || !GameSettings.CheatMode())
				{
					// With LevelsNumber of 10, the flag checked is the mode name followed by
					// _COMPLETED_LEVEL_10.
					result = GameContext.userProfile.hasFlagValue(GameContext.gameMode() + "_COMPLETED_LEVEL_" + GameSettings.LevelsNumber());
				}
			}
			return result;
		}

		//--------------------------------------------------
		public static bool isExtraMode()
		{
			bool result = false;
			if (GameContext.globalLogicManager.getVariableValue(SystemStrings.str_extraModeFlag) != null)
			{
				int intResult;
				// The stored value is turned into text and parsed as an integer, and any nonzero
				// result means extra mode is on.
				NIMathUtils.TryParse(GameContext.globalLogicManager.getVariableValue(SystemStrings.str_extraModeFlag).ToString(), out intResult);
				result = (intResult != 0);
			}
			return result;
		}

		//--------------------------------------------------
		public static int getFirstNotPassedExtraLevel()
		{
			// Scans extra completion flags upward from 51 and stops at the first gap, so with 51
			// and 52 completed it returns 53; the limit of 1000 bounds the scan.
			int lastPassedLevel = 51;
			for (int i = 51; i < 1000; i = i + 1)
			{
				if (!GameContext.userProfile.hasFlagValue(GameContext.gameMode() + "_COMPLETED_EXTRA_LEVEL_" + i))
				{
					break;
				}
				lastPassedLevel = lastPassedLevel + 1;
			}
			return lastPassedLevel;
		}

		//---------------------------------------------------
		public static int getFirstNotPassedStandardLevel()
		{
			// Same gap scan over standard completion flags starting at 1; a profile with no
			// completions returns 1.
			int lastPassedLevel = 1;
			for (int i = 1; i < 1000; i = i + 1)
			{
				if (!GameContext.userProfile.hasFlagValue(GameContext.gameMode() + "_COMPLETED_LEVEL_" + i))
				{
					break;
				}
				lastPassedLevel = lastPassedLevel + 1;
			}
			return lastPassedLevel;
		}

		//---------------------------------------------------
		public static Str getIconName(Str varName)
		{
			Str iconName = null;
			GameResource gr = GameContext.getApp().getGameDataModel().getResource(varName);
			if (gr != null)
			{
				iconName = gr.getIcon();
			}
			// An empty or missing icon falls back to the variable name itself.
			if (iconName == null || iconName.String == "")
			{
				iconName = varName;
			}
			return iconName;
		}

		//---------------------------------------------------
		public static Str getIcon2Name(Str varName)
		{
			Str icon2Name = null;
			GameResource gr = GameContext.getApp().getGameDataModel().getResource(varName);
			if (gr != null)
			{
				icon2Name = gr.getIcon2();
			}
			// A missing second icon falls back through getIconName, which in turn can end at
			// varName.
			if (icon2Name == null || icon2Name.String == "")
			{
				icon2Name = getIconName(varName);
			}
			return icon2Name;
		}	

		//---------------------------------------------------
		public static int getFirstNotPassedLevel()
		{
			int lastPassedLevel = 1;
			GameContext.gameMode();
			for (int i = 1; i < 1000; i = i + 1)
			{
				// Uses the key choice based on level number, so past 50 this scan moves on to
				// extra completion flags whatever the current mode.
				if (!isLevelWasCompletedFullNumber(i))
				{
					break;
				}
				lastPassedLevel = lastPassedLevel + 1;
			}
			return lastPassedLevel;
		}

		//---------------------------------------------------
		public static int getLevelToPlay()
		{
			Str gameName = GameContext.gameMode();
			if (LogicHelper.isExtraMode())
			{
				int lastPlayedExtraLevel = GameContext.userProfile.getIntValue(gameName + "_LAST_PLAYED_EXTRA_LEVEL");
				bool wasLastPlayedExtraLevelCompleted = GameContext.userProfile.hasFlagValue(gameName + "_WAS_LAST_PLAYED_EXTRA_LEVEL_COMPLETED");
				// Extra level numbers continue after the standard ones, so a stored value at or
				// below LevelsNumber means no extra level has been played. With 50 standard and 10
				// extra levels, a completed 55 gives 56, while 60 is returned as it is.
				if (lastPlayedExtraLevel > GameSettings.LevelsNumber()) //extra started
				{
					if (!wasLastPlayedExtraLevelCompleted || (lastPlayedExtraLevel == (GameSettings.LevelsNumber() + GameSettings.ExtraLevelsNumber()))) //level wasn't completed
					{
						return lastPlayedExtraLevel;
					}
					if (lastPlayedExtraLevel > (GameSettings.LevelsNumber() + GameSettings.ExtraLevelsNumber()))
					{
						return GameSettings.LevelsNumber() + 1;
					}
					else
					{
						return lastPlayedExtraLevel + 1;
					}
				}
				else
				{
					return (GameSettings.LevelsNumber() + 1); //begin of extra
				}
			}
			else
			{
				int lastPlayedLevel = GameContext.userProfile.getIntValue(gameName + "_LAST_PLAYED_LEVEL");
				bool wasLastPlayedLevelCompleted = GameContext.userProfile.hasFlagValue(gameName + "_WAS_LAST_PLAYED_LEVEL_COMPLETED");
				if (lastPlayedLevel > 0)
				{
					// An unfinished level is replayed, and a finished last level is repeated
					// rather than advanced. With 10 levels, a completed 3 gives 4 and a completed
					// 10 gives 10.
					if (!wasLastPlayedLevelCompleted || (lastPlayedLevel == GameSettings.LevelsNumber()))
					{
						return lastPlayedLevel;
					}
					if (lastPlayedLevel > GameSettings.LevelsNumber())
					{
						return GameSettings.LevelsNumber();
					}
					else
					{
						return lastPlayedLevel + 1;
					}
				}
				else
				{
					return 1;
				}
			}
		}

		//---------------------------------------------------
		public static int getPassedLevelsCount ()
		{
			int passedLevels = 0;
			if (isExtraMode())
			{
				// Counts levels LevelsNumber+1 through LevelsNumber+ExtraLevelsNumber inclusive.
				for (int i = GameSettings.LevelsNumber() + 1; i < GameSettings.LevelsNumber() + GameSettings.ExtraLevelsNumber() + 1; i = i + 1) 
				{
				    if (isLevelWasCompletedFullNumber(i))
				    {
						passedLevels = passedLevels + 1;
				    } 				
				}
			}
			else
			{
				for (int i = 1; i < GameSettings.LevelsNumber() + 1; i = i + 1) 
				{
				    if (isLevelWasCompletedFullNumber(i))
				    {
						passedLevels = passedLevels + 1;
				    } 				
				}
			}
			return passedLevels;
		}

		//---------------------------------------------------
		public static void writeLevelInfoToProfile(string gameplayMode, int levelNum, int levelTime )
		{
			// Completion keys depend on the current mode, while the play count and best time use
			// one key set per level number in both modes.
			if (isExtraMode())
			{
				GameContext.userProfile.putBoolValue(gameplayMode + "_WAS_LAST_PLAYED_EXTRA_LEVEL_COMPLETED", true);
				GameContext.userProfile.putBoolValue(gameplayMode + "_COMPLETED_EXTRA_LEVEL_" + levelNum, true);
			}
			else
			{
				GameContext.userProfile.putBoolValue(gameplayMode + "_WAS_LAST_PLAYED_LEVEL_COMPLETED", true);
				GameContext.userProfile.putBoolValue(gameplayMode + "_COMPLETED_LEVEL_" + levelNum, true);
			}
			int cnt = GameContext.userProfile.getIntValue(gameplayMode + "_PLAY_TIMES_LEVEL_" + levelNum);
			GameContext.userProfile.putIntValue(gameplayMode + "_PLAY_TIMES_LEVEL_" + levelNum, cnt + 1);
			int bestTime = GameContext.userProfile.getIntValue(gameplayMode + "_BEST_TIME_LEVEL_" + levelNum);
			// A time is stored when no positive best exists yet, or when it is positive and lower.
			// Best 120 with time 95 stores 95, while time 0 keeps 120.
			if ((bestTime > 0 && levelTime > 0 && levelTime < bestTime) || (bestTime <= 0))
			{
				GameContext.userProfile.putIntValue(gameplayMode + "_BEST_TIME_LEVEL_" + levelNum, levelTime);
				bestTime = levelTime;
			}
			// The logic manager must already hold this variable, since setVariableValue indexes
			// its dictionary directly and an unknown key throws.
			GameContext.logicManager.setVariableValue(SystemStrings.str_lastLevelBestTime, bestTime);
		}
		
		//---------------------------------------------------
		public static bool isLevelWasCompletedFullNumber(int levelNum)
		{
			Str gameName = GameContext.gameMode();
			// The key family is chosen by level number alone, not by isExtraMode.
			if (levelNum > 50)
			{
				return GameContext.userProfile.hasFlagValue(gameName + "_COMPLETED_EXTRA_LEVEL_" + levelNum);
			}
			else
			{
				return GameContext.userProfile.hasFlagValue(gameName + "_COMPLETED_LEVEL_" + levelNum);
			}
		}

		//---------------------------------------------------
		public static bool isEqualNames(string str1, string str2)
		{
			string upperStr1 = str1.ToUpper();
			string upperStr2 = str2.ToUpper();
			// Matches ignoring case, or when one name equals the other upper-cased and wrapped in
			// percent signs; neither argument may be null because both are upper-cased first.
			return (upperStr1 == upperStr2) || ("%" + upperStr1 + "%" == str2) || (str1 == "%" + upperStr2 + "%");
		}

		//---------------------------------------------------
		public static bool isAvailableAtCurrentLevel(int availableFromLevel) 
		{
			// Extra mode, or having no loaded level object, lifts the level restriction.
			if (isExtraMode())
			{
				return true;
			}
			LevelObject levelObj = LevelObject.getLevelObject();
			if (levelObj == null)
			{
				return true;
			}
			return (levelObj.getLevelNum() >= availableFromLevel);
		}

		//-------------------------------------------------------
		public static int getLevel3StarsTime(int levelNum, bool isExtraLevel = false)
		{
			int result = 0;
			Str levelPath;
			if (isExtraLevel)
			{
				// Numbers are zero-padded to three digits, so level 7 reads Data/Levels/level007.
				levelPath = Str.create("Data/Levels/level" + levelNum.ToString("D3"));
			}
			else
			{
				levelPath = Str.create("Data/Levels/level" + levelNum.ToString("D3"));
			}
			JsonSerializer serializer = JsonSerializer.createFromTextFile(levelPath, true).getObject("properties");
			if (serializer != null)
			{
				VariablesList variablesList = new VariablesList();
				variablesList.unSerialize(serializer);
				IComparable t = variablesList.getVariableValue(str_3stars_level_time);
				if (t != null)
				{
					// The stored value is multiplied by ThreeStarsLevelTimeMul, so 40 with a
					// multiplier of 2 gives 80; a missing properties block or property leaves 0.
					result = TypeConvert.asInt(t) * GameSettings.ThreeStarsLevelTimeMul;
				}
			}
			return result;
		}

		//---------------------------------------------------
		public static void removeDarkenFromWindow(BaseObject window) 
		{
			EntityUtils.removeDarken(window.getEntity());
			window.forEachChildren<BaseObject>(
				(bo) => 
				{
					// Text objects clear their own darkening through darkenText, and every other
					// child has the darkening removed from its entity.
					TextObjectTMP textObjectTMP = bo as TextObjectTMP;
					if (textObjectTMP != null) 
					{
						textObjectTMP.darkenText(false);
					}
					else
					{
						EntityUtils.removeDarken(bo.getEntity());
					}
					return true;
				},
				true
			);
		}

		//---------------------------------------------------
		public static void setTutorialsPermissions()
		{
			// The saved checkbox flag decides, with GameSettings.ShowHints passed as the fallback,
			// and the options window records the state applied.
			bool chkBoxMode = GameContext.userProfile.hasFlagValue("CURRENT_HINT_CHECKBOX_STATE", GameSettings.ShowHints);
			ManuscriptEngine.enableScriptsForType(SystemStrings.str_tutorial, chkBoxMode);
			OptionsWindow.lastTutorialScriptsState = chkBoxMode;
		}

		//-------------------------------------------------------
		public static List<Str> getMainResourcesNames()
		{
			// Built once from the variables tagged as resources on the current logic manager.
			// Resource variables added later are not picked up, and callers receive the cached
			// list itself.
			if (_mainResourcesNamesList == null)
			{
				_mainResourcesNamesList = new List<Str>(); 
				List<CalcVarBase> rVars = GameContext.logicManager.getVariables(SystemStrings.str_resource);
				for (int i = 0; i < rVars.Count; i = i + 1)
				{
					_mainResourcesNamesList.Add(rVars[i].getName());
				}
			}
			return _mainResourcesNamesList;
		}
		
		//-------------------------------------------------------
		public static bool checkSwitchVar(Str switchVarName)
		{
			// No name means no condition. A named variable that does not exist blocks, and an
			// existing one passes when its integer value is nonzero.
			if (Str.isNullOrEmpty(switchVarName))
			{
				return true;
			}
			CalcVarBase switchTestVar = GameContext.logicManager.tryGetVariable(switchVarName);
			if (switchTestVar == null)
			{
				return false;
			}
			else
			{
				return TypeConvert.asInt(switchTestVar.getValue()) != 0;
			}
		}
		
		//-------------------------------------------------------
		public static bool checkRepeatsVar(Str repeatsVarName)
		{
			// Unlike checkSwitchVar, a missing variable passes here, so only an existing counter
			// at zero returns false.
			if (Str.isNullOrEmpty(repeatsVarName))
			{
				return true;
			}
			CalcVarBase countVar = GameContext.logicManager.tryGetVariable(repeatsVarName);
			if (countVar == null)
			{
				return true;
			}
			else
			{
				return TypeConvert.asInt(countVar.getValue()) != 0;
			}
		}
	}
}
