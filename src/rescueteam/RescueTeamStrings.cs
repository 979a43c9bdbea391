/*
 * Holds one shared set of Str handles, each created from a fixed text, so other code refers to
 * variable, resource, actor, animal and role names by field instead of retyping literals. Every
 * field is static readonly, initialized once by the runtime before first use, and cannot be
 * reassigned afterwards. RescueTeamGameDataModel registers str_lastShopPoints as a logic variable,
 * tying that field's text to a registered variable name.
 */
using UnityEngine;
using ni.utils.str;

namespace rescueteam
{
  /// <summary>
  /// As a static class it cannot be instantiated or subclassed; adding a handle means adding a
  /// field here, and editing a field's text changes every lookup that goes through that field.
  /// </summary>
  public static class RescueTeamStrings
  {
    //Variable names in data model
    public static readonly Str str_newbie                    = Str.create( "newbie" );
    /// <summary>
    /// For most fields the field name and its text match, but only the text reaches any lookup, so
    /// changing a literal changes which name the field carries.
    /// </summary>
    public static readonly Str str_expert                    = Str.create( "expert" );
    public static readonly Str str_relax                     = Str.create( "relax" );

    public static readonly Str str_boosterUpgradeProduction  = Str.create( "boosterUpgradeProduction" );
    public static readonly Str str_rescuebase                = Str.create( "rescuebase" );
    public static readonly Str str_item                      = Str.create( "item" );
    public static readonly Str str_building                  = Str.create( "building" );
    public static readonly Str str_sculpture                 = Str.create( "sculpture" );
    /// <summary>
    /// Its text is registered as a logic variable in RescueTeamGameDataModel.loadFromFiles, so both
    /// uses change together if this literal is edited.
    /// </summary>
    public static readonly Str str_lastShopPoints            = Str.create( "lastShopPoints" );

    /// <summary>
    /// Nine names follow, gold through favor; the production names further down cover only bone,
    /// fuel, money, wood and food.
    /// </summary>
    public static readonly Str str_gold                      = Str.create( "gold" );
    public static readonly Str str_food                      = Str.create( "food" );
    public static readonly Str str_wood                      = Str.create( "wood" );
    public static readonly Str str_money                     = Str.create( "money" );
    public static readonly Str str_bone                      = Str.create( "bone" );
    public static readonly Str str_fuel                      = Str.create( "fuel" );
    public static readonly Str str_stone                     = Str.create( "stone" );
    public static readonly Str str_people                    = Str.create( "people" );
    public static readonly Str str_favor                     = Str.create( "favor" );

    /// <summary>
    /// Wrapped in percent signs, unlike the plain names around it, so any text matched against it
    /// must include the delimiters too.
    /// </summary>
    public static readonly Str str_secondsKey                = Str.create( "%seconds%" );
    public static readonly Str str_sourcesico4               = Str.create( "sourcesico4" );
    public static readonly Str str_buildingplace             = Str.create( "buildingplace" );

    public static readonly Str str_arrivedActorsCount        = Str.create( "arrivedActorsCount" );
    /// <summary>
    /// Here the field name and its text differ: lookups through str_baseheadicon use the text
    /// sourcesico33, which shares a prefix with str_sourcesico4 above.
    /// </summary>
    public static readonly Str str_baseheadicon              = Str.create( "sourcesico33" );
    public static readonly Str str_achievementslights        = Str.create( "achievementslights" );
    public static readonly Str str_evidenceIndex             = Str.create( "evidenceIndex" );

    /// <summary>
    /// Actor and vehicle names run from agent through train; helipad1, helicopter and
    /// helicopterOutOfScreen are three separate names, so code must pick the exact one it expects.
    /// </summary>
    public static readonly Str str_agent                     = Str.create( "agent" );
    public static readonly Str str_medic                     = Str.create( "medic" );
    public static readonly Str str_policeman                 = Str.create( "policeman" );
    public static readonly Str str_fireman                   = Str.create( "fireman" );
    public static readonly Str str_gooddog                   = Str.create( "gooddog" );
    public static readonly Str str_boat                      = Str.create( "boat" );
    public static readonly Str str_bulldozer                 = Str.create( "bulldozer" );
    public static readonly Str str_cranemachine              = Str.create( "cranemachine" );
    public static readonly Str str_heli                      = Str.create( "heli" );
    public static readonly Str str_helipad1                  = Str.create( "helipad1" );
    public static readonly Str str_helicopter                = Str.create( "helicopter" );
    public static readonly Str str_helicopterOutOfScreen     = Str.create( "helicopterOutOfScreen" );
    public static readonly Str str_liftcabine                = Str.create( "liftcabine" );
    public static readonly Str str_plane                     = Str.create( "plane" );
    public static readonly Str str_train                     = Str.create( "train" );

    /// <summary>
    /// Each text is a resource name with Production appended, so for bone the pair is bone and
    /// boneProduction; gatherItem sits with them but follows no such pattern.
    /// </summary>
    public static readonly Str str_boneProduction            = Str.create( "boneProduction" );
    public static readonly Str str_fuelProduction            = Str.create( "fuelProduction" );
    public static readonly Str str_moneyProduction           = Str.create( "moneyProduction" );
    public static readonly Str str_woodProduction            = Str.create( "woodProduction" );
    public static readonly Str str_foodProduction            = Str.create( "foodProduction" );
    public static readonly Str str_gatherItem                = Str.create( "gatherItem" );

    public static readonly Str str_luggage                   = Str.create( "luggage" );
    public static readonly Str str_transport                 = Str.create( "transport" );

    public static readonly Str str_canGoHome                 = Str.create( "canGoHome" );
    public static readonly Str str_chainsaw                  = Str.create( "chainsaw" );
    public static readonly Str str_work8                     = Str.create( "work8" );

    /// <summary>
    /// str_dog holds the bare animal name, while the dogFor and catFor names below are distinct
    /// literal strings, not built from it at runtime.
    /// </summary>
    public static readonly Str str_dog                       = Str.create( "dog" );
    public static readonly Str str_sandwirl                  = Str.create( "sandwirl" );
    public static readonly Str str_catfirstaidkit            = Str.create( "catfirstaidkit" );
    public static readonly Str str_dogfirstaidkit            = Str.create( "dogfirstaidkit" );

    public static readonly Str str_petHeal                   = Str.create( "petHeal" );
    /// <summary>
    /// Percent-delimited like str_secondsKey; these two are the only fields whose texts contain
    /// characters other than letters and digits.
    /// </summary>
    public static readonly Str str_taskTemplateKey           = Str.create( "%taskTemplate%" );

    /// <summary>
    /// Ten fixed handles, bonus0 through bonus9, written out one by one; an index above 9 has no
    /// field here and would need its own Str.create call.
    /// </summary>
    public static readonly Str str_bonus0                    = Str.create( "bonus0" );
    public static readonly Str str_bonus1                    = Str.create( "bonus1" );
    public static readonly Str str_bonus2                    = Str.create( "bonus2" );
    public static readonly Str str_bonus3                    = Str.create( "bonus3" );
    public static readonly Str str_bonus4                    = Str.create( "bonus4" );
    public static readonly Str str_bonus5                    = Str.create( "bonus5" );
    public static readonly Str str_bonus6                    = Str.create( "bonus6" );
    public static readonly Str str_bonus7                    = Str.create( "bonus7" );
    public static readonly Str str_bonus8                    = Str.create( "bonus8" );
    public static readonly Str str_bonus9                    = Str.create( "bonus9" );

    /// <summary>
    /// Dog and cat variants come in matching sets: Cure, CureTea, Boat, Curecold, Bulldozer,
    /// Helicopter1, Gooddog, LiftBase and SavedByHelicopter, with identical casing in both, such as
    /// Curecold with a lowercase c.
    /// </summary>
    public static readonly Str str_dogForCure                = Str.create( "dogForCure" );
    public static readonly Str str_dogForCureTea             = Str.create( "dogForCureTea" );
    public static readonly Str str_dogForBoat                = Str.create( "dogForBoat" );
    public static readonly Str str_dogForCurecold            = Str.create( "dogForCurecold" );

    public static readonly Str str_dogForBulldozer           = Str.create( "dogForBulldozer" );
    public static readonly Str str_dogForHelicopter1         = Str.create( "dogForHelicopter1" );
    public static readonly Str str_dogForGooddog             = Str.create( "dogForGooddog" );
    public static readonly Str str_dogForLiftBase            = Str.create( "dogForLiftBase" );
    public static readonly Str str_dogSavedByHelicopter      = Str.create( "dogSavedByHelicopter" );

    /// <summary>
    /// The cat group declares the same nine variants in a different order and places the bare
    /// str_cat among them; declaration order does not affect any field's value.
    /// </summary>
    public static readonly Str str_catForBoat                = Str.create( "catForBoat" );
    public static readonly Str str_cat                       = Str.create( "cat" );
    public static readonly Str str_catForCurecold            = Str.create( "catForCurecold" );
    public static readonly Str str_catForCure                = Str.create( "catForCure" );

    public static readonly Str str_catForHelicopter1         = Str.create( "catForHelicopter1" );
    public static readonly Str str_catForCureTea             = Str.create( "catForCureTea" );
    public static readonly Str str_catForGooddog             = Str.create( "catForGooddog" );
    public static readonly Str str_catForBulldozer           = Str.create( "catForBulldozer" );
    public static readonly Str str_catSavedByHelicopter      = Str.create( "catSavedByHelicopter" );
    public static readonly Str str_catForLiftBase            = Str.create( "catForLiftBase" );

    /// <summary>
    /// Three more animal names, with no For or SavedBy variants in this class.
    /// </summary>
    public static readonly Str str_kangaroo                  = Str.create( "kangaroo" );
    public static readonly Str str_panda                     = Str.create( "panda" );
    public static readonly Str str_bear                      = Str.create( "bear" );

    public static readonly Str str_gooddogWorkerBaseFeature  = Str.create( "gooddogWorkerBaseFeature" );
    public static readonly Str str_swim                      = Str.create( "swim" );
    public static readonly Str str_dogRunToWork              = Str.create( "dogRunToWork" );
    public static readonly Str str_dogSwimToWork             = Str.create( "dogSwimToWork" );
    public static readonly Str str_dogSwimToShore            = Str.create( "dogSwimToShore" );
    /// <summary>
    /// These two field names end in Role but their texts do not, so the text to match is swimA or
    /// swimB.
    /// </summary>
    public static readonly Str str_swimARole                 = Str.create( "swimA" );
    public static readonly Str str_swimBRole                 = Str.create( "swimB" );
    /// <summary>
    /// originalSpeed is only a name; this class stores no speed, just the key.
    /// </summary>
    public static readonly Str str_originalSpeed             = Str.create( "originalSpeed" );
  }
}
