/*
 * Maps feature names to factory delegates and builds features from JSON. The static constructor
 * fills the map with the built-in features, and registerFeatureFabric adds entries afterwards.
 * loadFromJson reads the "name" field, calls the matching factory, and then lets the new feature
 * read the rest of the same JSON object.
 */
using Collections;
using ni.game.logic.workqueue;
using ni.serialization;
using ni.utils.str;

namespace ni.game.logic.features
{
	public static class FeatureFabric
	{
		public delegate FeatureBase FeatureFabricDelegate();

		private static readonly KeyValueMap<Str, FeatureFabricDelegate> myFeaturesMap = 
			new KeyValueMap<Str, FeatureFabricDelegate>();

		static FeatureFabric()
		{
			myFeaturesMap.set(SystemStrings.str_actorWork, () =>
			{
				return new ActorWorkFeature();
			});

			myFeaturesMap.set(SystemStrings.str_buyObject, () =>
			{
				return new BuyObjectFeature();
			});

			myFeaturesMap.set(SystemStrings.str_productionFeature, () =>
			{
				return new ProductionFeature();

			});

			myFeaturesMap.set(Str.create("workerBase"), () =>
			{
				return new WorkerBaseFeature();

			});
			
			myFeaturesMap.set(Str.create("idleAnimation"), () =>
			{
				return new IdleAnimationFeature();
			});

			myFeaturesMap.set(Str.create("autoCheckCost"), () =>
			{
				return new AutoCheckCostFeature();
			});
			
			myFeaturesMap.set(Str.create("onTriggerEvent"), () =>
			{
				return new OnTriggerEventFeature();
			});
            
			myFeaturesMap.set(Str.create("checkDistance"), () =>
			{
				return new CheckDistanceFeature();
			});
			myFeaturesMap.set(Str.create("patrol"), () =>
			{
				return new PatrolFeature();
			});
 
			myFeaturesMap.set(SystemStrings.str_featuresMenu, () =>
			{
				return new FeaturesMenuFeature();
			});

			myFeaturesMap.set(SystemStrings.str_returnedToBase, () =>
			{
				return new ReturnToBaseFeature();
			});
		}

		public static void registerFeatureFabric(Str name, FeatureFabricDelegate fabricMethod)
		{
			myFeaturesMap.set(name, fabricMethod);
		}

		public static FeatureBase loadFromJson(JsonSerializer featureJson)
		{
			FeatureBase feature;
			
			Str prototype = featureJson.getStr("name");
			FeatureFabricDelegate fabricMethod = myFeaturesMap.get(prototype); 

			// An unknown or missing name is not an error: a plain FeatureBase is created, so the
			// JSON still loads.
			if (fabricMethod != null)
			{
				feature = fabricMethod();
			}
			else
			{
				feature = new FeatureBase();
			}
			
			// Loading runs after construction on both paths, so each subclass reads its own fields
			// in its loadFromJson override.
			feature.loadFromJson(featureJson);

			return feature;
		}
	}
}
