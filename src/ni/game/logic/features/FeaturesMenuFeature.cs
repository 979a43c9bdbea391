/*
 * A feature that owns sub-features loaded from the "featuresInMenu" JSON array and, when
 * activated, fires a FeaturesMenuEvent so a menu can show them. Sub-features are built through
 * FeatureFabric, so any registered feature type may appear in the menu. The current level number
 * together with each sub-feature's switch and repeat checks decides which ones are valid. The
 * valid ones drive hasActions and the single indicator placed on the entity at bind time, while
 * the upgrade lookup uses the level and switch checks alone.
 */
using System;
using System.Collections.Generic;
using Audio;
using Collections;
using Editor;
using EditorEvents;
using Tweening;
using ni.animation.mesh;
using ni.events;
using ni.game.based;
using ni.game.logic.actions;
using ni.serialization;
using ni.utils.str;

namespace ni.game.logic.features
{
	/**
	 * FeaturesMenuFeature
	 *
	 * Holds list of features available to be trigered after some action
	 * 
	 * <code>
	 * "features":[
	 * 
	 * 	{
	 * 		"name":"featuresMenu",
	 * 		"passToChild":true,
	 * 		"upgradeIndicator":"indicator1",
	 * 		
	 *  	"costBy" : "bbc:buildingLevel",
	 * 		"images" : ["resource1-opt1"],
	 * 		"costs" : ["1", "2", "3", "4", "5", "6", "7"],
	 * 		
	 * 		"presentationName": "%fm_name",
	 * 		"presentationDescription": "%fm_description",
	 * 		
	 * 		"featuresInMenu":
	 * 		[
	 * 			
	 * 		]
	 * 	}
	 * ]
	 * </code>
	 */
	public class FeaturesMenuFeature : FeatureBase
	{
		private readonly ActionList<FeatureBase> myFeaturesInMenu = new ActionList<FeatureBase>(8);
		private Str upgradeIndicator;
		
		private bool myOnlyInExtraMode;

		/// <summary>
		/// Presentation name that marks a sub-feature as the upgrade entry in getUpgradeFeature.
		/// </summary>
		private static readonly string str_upgrade = "%action_upgrade%";

		/// <returns>
		/// All features in menu <b>(not filtered)</b>
		/// </returns>
		public ActionList<FeatureBase> getFeaturesInMenu()
		{
			return myFeaturesInMenu;
		}

		/// <summary>
		/// Gathers matching actions from every sub-feature, valid or not, into a new list; the
		/// menu's own actions are not added.
		/// </summary>
		public override List<ActionBase> getActionsByType(Str actionType)
		{
			List<ActionBase> actions = new List<ActionBase>();

			for (int i = 0; i < myFeaturesInMenu.size(); i++)
			{
				actions.AddRange(myFeaturesInMenu.get(i).getActionsByType(actionType));
			}

			return actions;
		}

		/// <returns>Features available on current LevelNum</returns>
		public List<FeatureBase> getValidFeatures()
		{
			List<FeatureBase> list = new List<FeatureBase>();

			for (int i = 0; i < myFeaturesInMenu.size(); i++)
			{
				FeatureBase feature = myFeaturesInMenu.get(i);
				// A sub-feature is valid when the current level is at least its minimum level and
				// both its switch and repeat checks pass.
				if (feature.getMinLevel() <= LevelObject.getLevelObject().getLevelNum()
				    && feature.checkSwitchVar()
				    && feature.checkRepeatsVar())
				{
					list.Add(feature);
				}
			}

			return list;
		}

		public override bool hasActions()
		{
			return getValidFeatures().Count > 0;
		}

		public FeatureBase getUpgradeFeature()
		{
			FeatureBase result = null;

			// The loop never breaks, so when several sub-features qualify the last one wins;
			// repeat checks are not applied here.
			for (int i = 0; i < myFeaturesInMenu.size(); i++)
			{
				FeatureBase feature = myFeaturesInMenu.get(i);

				if (feature.getMinLevel() <= LevelObject.getLevelObject().getLevelNum()
				    && feature.checkSwitchVar()
				    && feature.getPresentationName() == str_upgrade
				   )
				{
					result = feature;
				}
			}

			return result;
		}

		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);

			upgradeIndicator = json.getStr("upgradeIndicator");
			JsonSerializer.Array subFeaturesArray = json.getArray("featuresInMenu");
			// onlyInExtraMode defaults to false, in which case bind always sets up the indicator.
			myOnlyInExtraMode = myFeatureJson.getBool("onlyInExtraMode", false);

			if (subFeaturesArray != null)
			{
				for (int i = 0; i < subFeaturesArray.size(); i++)
				{
					JsonSerializer subFeatureItem = subFeaturesArray.getItem(i);
					myFeaturesInMenu.add(FeatureFabric.loadFromJson(subFeatureItem));
				}
			}
		}

		public override void bind(ForwardingEntity entity)
		{
			base.bind(entity);

			// Costs of every sub-feature are refreshed from their variables before an indicator is
			// chosen.
			for (int i = 0; i < myFeaturesInMenu.size(); i++)
			{
				myFeaturesInMenu.get(i).updateCostFromVar();
			}

			// With onlyInExtraMode set, indicators appear only if extra mode is available at the
			// moment of binding.
			if (!myOnlyInExtraMode)
			{
				trySetupMenuIndicators(entity, entity.GetComponent<EntityBindings>(EntityBindings.index));
			}
			else
			{
				if (LogicHelper.isExtraModeAvailable())
				{
					trySetupMenuIndicators(entity, entity.GetComponent<EntityBindings>(EntityBindings.index));
				}
			}
		}
		
		public override void doActions(ForwardingEntity entity, ActionCallback completed = null)
		{

			BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
			
			// The menu opens only when the entity is not accepted for work and click actions are
			// not disabled; otherwise nothing happens, and completed is not invoked on either
			// path.
			if (blackboardComponent.myBlackboard.get(SystemStrings.str_acceptedForWork) == null)
			{
				if (!blackboardComponent.myBlackboard.containsKey(SystemStrings.str_clickActionsDisabled))
				{
					GameContext.eventRouter.fireEvent(new FeaturesMenuEvent(this, entity, true));
				}
			}
		}

		private void trySetupMenuIndicators(ForwardingEntity entity, EntityBindings gameObjectDescriptorComponent)
		{
			List<FeatureBase> features = getValidFeatures();

			// Only the first valid sub-feature with a non-empty indicator gets set up; the loop
			// stops after it.
			for (int i = 0; i < features.Count; i++)
			{
				if (!Str.isNullOrEmpty(features[i].myIndicator))
				{
					features[i].setupIndicator(entity, gameObjectDescriptorComponent, features[i].myIndicator);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Carries the menu feature and entity to the menu; doActions always sends myIsShow as true.
	/// </summary>
	public class FeaturesMenuEvent : AbstractEvent
	{
		public FeaturesMenuFeature myFeaturesMenuFeature;
		public ForwardingEntity myEntity;

		public bool myIsShow;
		
		public FeaturesMenuEvent(FeaturesMenuFeature featuresMenuFeature, ForwardingEntity entity, bool isShow)
		{
			myFeaturesMenuFeature = featuresMenuFeature;
			myEntity = entity;
			myIsShow = isShow;
		}
	}
}
