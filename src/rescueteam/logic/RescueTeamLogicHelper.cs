/*
 * Static helpers for the rescue-team game logic. They read the first variable that a feature's
 * changeVariables actions set, and turn a level time into a star count. They take an upgrade level
 * from a role name's numeric suffix and pick a worker idle animation. They also read and write
 * evidence, criminal-tag and shop flags in the user profile. Every profile key starts with the
 * current game-mode string, so each mode keeps its own flags, purchases and shop points.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ni.game.based;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.utils;
using ni.utils.calc;
using ni.utils.str;
using ni.utils.math;
using ni.ui;
using ni.core;

using ni.ui.tooltip;
using ni.game.based.ui;
using ni.animation.mesh;
using ni.game.based.text;
using Tweening;
using EditorEvents;
using Collections;

namespace rescueteam.logic
{
	public static class RescueTeamLogicHelper
	{
		/// <summary>
		/// Looks up the named feature on the descriptor and passes its changeVariables actions to
		/// the list overload; returns null when the descriptor has no such feature.
		/// </summary>
		public static CalcVarBase getFirstChangedVariable(GameObjectDescriptor gameObjectDescriptor, Str feature, Str varName = null)
		{
			FeatureBase workFeature = gameObjectDescriptor.getFeature(feature);
			if(workFeature != null)
			{
				return getFirstChangedVariable(workFeature.getActionsByType(SystemStrings.str_changeVariables), varName);
			}
			return null;
		}
		//------------------------------------------------------------------------
		public static int getLevelStarsAmount(int levelTime, LevelObject levelObject)
		{
			// Thresholds are checked from the 3-star time downward with strict "<", so they must
			// satisfy 3-star ≤ 2-star ≤ 1-star. With 60000/90000/120000, a time of 75000 gives 2,
			// exactly 90000 gives 1, and 120000 or more gives 0.
			int starsAmount = 0;
			if (levelTime < levelObject.getLevel3StarsTime())
			{
				starsAmount = 3;
			}
			else if (levelTime < levelObject.getLevel2StarsTime())
			{
				starsAmount = 2;
			}
			else if (levelTime < levelObject.getLevel1StarsTime())
			{
				starsAmount = 1;
			}

			return starsAmount;
		}
		//------------------------------------------------------------------------

		public static CalcVarBase getFirstChangedVariable(List<ActionBase> actions, Str varName = null)
		{
			if (actions != null)
			{
				// Scans actions in list order and returns at the first match. With varName null,
				// the result is the first variable of the first changeVariables action; otherwise
				// it is the first variable, in any such action, whose name equals varName.
				for (int i = 0; i < actions.Count; i++)
				{
					if (actions[i].getType() == SystemStrings.str_changeVariables)
					{
						List<CalcVarBase> vars = (actions[i] as ChangeVariablesAction).getVariables();
						for (int j = 0; j < vars.Count; j++)
						{
							CalcVarBase cv = vars[j];
							if (varName == null || cv.getName() == varName)
							{
								return cv;
							}
						}

					}
				}
			}
			return null;
		}

		/// <summary>
		/// The quantity is the first variable changed by the returned-to-base feature, converted to
		/// int. It is 0 when the work feature, that feature or such a variable is missing.
		/// </summary>
		public static int getPurchasedGoodsQuantity(ActorWorkFeature actorWorkFeature)
		{
			if(actorWorkFeature != null)
			{
				FeatureBase baseFeature = actorWorkFeature.getReturnedToBaseFeature();
				if(baseFeature != null)
				{
					CalcVarBase cv = getFirstChangedVariable(baseFeature.getActionsByType(SystemStrings.str_changeVariables), null);
					if(cv != null)
					{
						return TypeConvert.asInt(cv.getValue());
					}
				}
			}

			return 0;
		}

		public static int getWorkersAmountInBuilding(ForwardingEntity entity)
		{
			// The blackboard value is unboxed with a direct cast, so the arrived-actors entry must
			// hold an int.
			return (int)EntityUtils.getObjectFromBlackboard(entity, RescueTeamStrings.str_arrivedActorsCount);
		}
		
		public static int getUpgradeLevel(ForwardingEntity entity)
		{
			GameObjectDescriptor gameObjectDescriptor = EntityUtils.getGameObjectDescriptor(entity);
			// Only entities whose role type is building have an upgrade level; everything else
			// reports 0.
			if(gameObjectDescriptor != null && gameObjectDescriptor.getRoleType() == RescueTeamStrings.str_building)
			{
				return getUpgradeLevel(gameObjectDescriptor.getRole());
			}
			return 0;
		}

		public static int getUpgradeLevel(Str role)
		{
			// Matches "_N" at the end or "_N_" inside the role name, testing 1, then 2, then 3.
			// "house_2" and "house_2_big" give 2, "house" gives 0, and a name containing both
			// "_1_" and "_3" gives 1.
			if (role.String.EndsWith("_1") || role.String.Contains("_1_"))
			{
				return 1;
			}
			else if (role.String.EndsWith("_2") || role.String.Contains("_2_"))
			{
				return 2;
			}
			else if (role.String.EndsWith("_3") || role.String.Contains("_3_"))
			{
				return 3;
			}

			return 0;
		}

		public static bool isShopItemPurchased(int itemNum)
		{
			// If gameMode() is null, the ?. yields null and string concatenation treats it as
			// empty, so the key then begins with "_SHOP_ITEM_PURCHASED_".
			return GameContext.userProfile.hasFlagValue(GameContext.gameMode()?.ToString() + "_SHOP_ITEM_PURCHASED_" + itemNum);
		}

		public static Str getRandomIdleSequence(ForwardingEntity entity)
		{
			if(EntityUtils.getRole(entity) == SystemStrings.str_worker)
			{
				// Only workers get an idle sequence; the value from NIMathUtils.randomNormal(0, 2)
				// is used directly as the index into myWorkerIdleSequences.
				return myWorkerIdleSequences[NIMathUtils.randomNormal(0, 2)];
			}
			return null;
		}

		/// <summary>
		/// The idle animation names workers choose between.
		/// </summary>
		static Str[] myWorkerIdleSequences = new Str[] {
			SystemStrings.str_idle0,
			SystemStrings.str_idle1,
			Str.create("work5") 
		};
		/// <summary>
		/// Logic variable names for the evidence tags, addressed by position;
		/// getEvidenceVariableValue indexes this list, so its argument must be 0 to 4.
		/// </summary>
		static List<Str> collectiblesList = new List<Str>(){Str.create("evidenceTag0"), 
			Str.create("evidenceTag1"),
			Str.create("evidenceTag2"),
			Str.create("evidenceTag3"), 
			Str.create("evidenceTag4")
			};

		public static int getEvidenceVariableValue(int evidenceIndex)
		{
			return GameContext.logicManager.getVariableValueAsInt(collectiblesList[evidenceIndex]);
		}
		/// <summary>
		/// Returns the image mapped to an evidence variable name in myCraftMap.
		/// </summary>
		public static Str getCollectibleImage(Str varName)
		{
			return myCraftMap.get(varName);
		}

		public static bool isEvidenceWasShown(int evidenceIndex)
		{
			// Reads the same per-mode key that setEvidenceTagShown sets to true.
			return GameContext.userProfile.hasFlagValue(GameContext.gameMode()?.ToString() + "_EVIDENCE_SHOWN_" + evidenceIndex, false);
		}
		
		public static void setEvidenceTagShown(int evidenceIndex)
		{
			GameContext.userProfile.putBoolValue(GameContext.gameMode()?.ToString() + "_EVIDENCE_SHOWN_" + evidenceIndex, true);
		}

		

		public static int getCriminalTagVariableValue(int criminalTagIndex)
		{
			// Unlike evidence, the criminal-tag variable name is built from the index, so any
			// index is looked up.
			return GameContext.logicManager.getVariableValueAsInt(Str.create("criminalTag" + criminalTagIndex));
		}

		/// <summary>
		/// Only a reader of the found flag sits here; the key follows the same per-mode pattern as
		/// the shown flag.
		/// </summary>
		public static bool isCriminalTagFound(int criminalTagIndex)
		{
			return GameContext.userProfile.hasFlagValue(GameContext.gameMode()?.ToString() + "_CRIMINAL_TAG_FOUND_" + criminalTagIndex, false);
		}

		public static bool isCriminalTagWasShown(int criminalTagIndex)
		{
			return GameContext.userProfile.hasFlagValue(GameContext.gameMode()?.ToString() + "_CRIMINAL_TAG_SHOWN_" + criminalTagIndex, false);
		}

		public static void setCriminalTagShown(int criminalTagIndex)
		{
			GameContext.userProfile.putBoolValue(GameContext.gameMode()?.ToString() + "_CRIMINAL_TAG_SHOWN_" + criminalTagIndex, true);
		}

		public static void setTotalCoinsText(TextObjectTMP textObject)
		{
			if(textObject != null)
			{
				// Shop points are stored per game mode and written formatted; a null text object
				// is ignored.
				int value = GameContext.userProfile.getIntValue(GameContext.gameMode()?.ToString() + "_SHOP_POINTS");
				textObject.setTextAsIs(StringUtils.formatInt(value));
			}
		}

		/// <summary>
		/// Maps each evidence variable name, the same five as in collectiblesList, to the mesh name
		/// of its image.
		/// </summary>
		public static KeyValueMap<Str, Str> myCraftMap = new KeyValueMap<Str, Str>() {
			{ Str.create("evidenceTag0"), Str.create("gmstandartsectwoitm1") },
			{ Str.create("evidenceTag1"), Str.create("gmstandartsectwoitm2") },
			{ Str.create("evidenceTag2"), Str.create("gmstandartsectwoitm3") },
			{ Str.create("evidenceTag3"), Str.create("gmstandartsectwoitm4") },
			{ Str.create("evidenceTag4"), Str.create("gmstandartsectwoitm5") }
		};
	}
}
