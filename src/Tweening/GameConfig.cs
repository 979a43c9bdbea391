/*
 * Loads one JSON config resource when the class is first used and turns each named entry into a
 * typed, read-only static value. Static field initializers run in the order they are written. The
 * resource path comes first, then the serializer, then the four empty maps, then every ReadInt,
 * ReadFloat, ReadBool or ReadString call, each of which pulls one key from the serializer. After
 * all initializers finish, the static constructor copies the loaded values into the map for their
 * type, under the same key text. Code can then fetch a value through its typed property or method,
 * or by name through the Lookup methods. No shown member writes to the fields or maps after that,
 * so the values stay fixed for the life of the process.
 */
using System;
using ni.utils.str;
using ni.serialization;
using ni.utils.json;
using ni.utils.math;


namespace Tweening
{
  public static class GameConfig
  {
    /// <summary>
    /// Resource path handed to the serializer. It must stay above json, because static initializers
    /// run top to bottom and json reads strResPath while it is being initialized; placed below, it
    /// would still be null at that moment.
    /// </summary>
    static readonly ni.utils.str.Str    strResPath= ni.utils.str.Str.create("Config/appConfig");
    /// <summary>
    /// Parsed once, during type initialization, from the text resource at strResPath. This
    /// declaration must stay above every field whose initializer calls a Read helper. Those helpers
    /// call json.getJSONNode, and if json still held null at that point the call would throw
    /// NullReferenceException and abort type initialization.
    /// </summary>
    static readonly ni.serialization.JsonSerializer json=ni.serialization.JsonSerializer.createFromTextFile(strResPath,true);
    /// <summary>
    /// Four name-to-value maps, one per value type, filled only by the static constructor. An int
    /// key lives only in _intHashMap. So LookupFloat on an int key such as ShopItemsOnPage searches
    /// _floatHashMap, which never received that key.
    /// </summary>
    static readonly global::Collections.KeyValueMap<ni.utils.str.Str, int>     _intHashMap  =new global::Collections.KeyValueMap<ni.utils.str.Str, int>();
    static readonly global::Collections.KeyValueMap<ni.utils.str.Str, float>   _floatHashMap=new global::Collections.KeyValueMap<ni.utils.str.Str, float>();
    /// <summary>
    /// Gets exactly one entry in the constructor, ShowLevelGuides, which is also the only key read
    /// with ReadBool.
    /// </summary>
    static readonly global::Collections.KeyValueMap<ni.utils.str.Str, bool>    _boolHashMap =new global::Collections.KeyValueMap<ni.utils.str.Str, bool>();
    /// <summary>
    /// Values here may be null: ReadString returns null for a missing key, and the constructor
    /// stores that result as it stands.
    /// </summary>
    static readonly global::Collections.KeyValueMap<ni.utils.str.Str, ni.utils.str.Str> _strHashMap  =new global::Collections.KeyValueMap<ni.utils.str.Str, ni.utils.str.Str>();
    /// <summary>
    /// The fields below share one pattern: a readonly value read once during type initialization,
    /// then handed out unchanged by a getter. ReadInt yields 0 when the key is absent or its node
    /// has no Value. A config file without levelInfoPopupUpdateTime therefore gives 0 here instead
    /// of failing.
    /// </summary>
    static readonly int _levelInfoPopupUpdateTime=ReadInt("levelInfoPopupUpdateTime");
    public             static int LevelInfoPopupUpdateTime
    {
      get{return _levelInfoPopupUpdateTime;}
    }
    /// <summary>
    /// The field is spelled _WorkerMAName, while the public property is WorkerMaName; the JSON key
    /// and the map key both use WorkerMAName. If that key is missing, ReadString gives null, and
    /// WorkerMaName returns null as well.
    /// </summary>
    static readonly ni.utils.str.Str _WorkerMAName=                ReadString("WorkerMAName");
    public             static ni.utils.str.Str WorkerMaName
    {
      get{return _WorkerMAName;}
    }
    /// <summary>
    /// Read through ReadInt and later registered in _intHashMap under the same text.
    /// LookupIntByName with boosterVerticalProgressbarTime therefore reaches the value this getter
    /// returns.
    /// </summary>
    static readonly int _boosterVerticalProgressbarTime=ReadInt("boosterVerticalProgressbarTime");
    public             static int BoosterVerticalProgressbarTime
    {
      get{return _boosterVerticalProgressbarTime;}
    }
    /// <summary>
    /// Float values go through ReadFloat, which works like ReadInt. It returns 0 for an absent key;
    /// otherwise it returns whatever NIMathUtils.TryParse wrote to its out argument, without
    /// looking at whether parsing succeeded.
    /// </summary>
    static readonly float _CraneSpeed=                ReadFloat("CraneSpeed");
    public             static float CraneSpeed
    {
      get{return _CraneSpeed;}
    }
    /// <summary>
    /// The same spelling is used in the Read call and in the constructor's set call. A rename has
    /// to change both strings, along with the key in the config file, or name lookups will stop
    /// matching this property.
    /// </summary>
    static readonly int _NewbieMode3StarsExtraTime=ReadInt("NewbieMode3StarsExtraTime");
    public             static int NewbieMode3StarsExtraTime
    {
      get{return _NewbieMode3StarsExtraTime;}
    }
    /// <summary>
    /// A float, whereas mapInfoPopupOffsetY further down is read as an int. A name lookup must use
    /// LookupFloat here and LookupInt there, because each map holds only its own type.
    /// </summary>
    static readonly float _achieveTooltipOffsetY=ReadFloat("achieveTooltipOffsetY");
    public             static float AchieveTooltipOffsetY
    {
      get{return _achieveTooltipOffsetY;}
    }
    /// <summary>
    /// The key uses underscores, booster_boat_runspeed, while the property is BoosterBoatRunspeed.
    /// Name lookups need the underscored key text, not the property name.
    /// </summary>
    static readonly float _booster_boat_runspeed=    ReadFloat("booster_boat_runspeed");
    public             static float BoosterBoatRunspeed
    {
      get{return _booster_boat_runspeed;}
    }
    /// <summary>
    /// The ShopItemN_Coeff floats run from ShopItem0_Coeff to ShopItem11_Coeff and are scattered
    /// through the class rather than kept in order. Each is its own key. A caller wanting one by
    /// number can build the key text, for example n = 3 gives ShopItem3_Coeff, and pass it to
    /// LookupFloatByName.
    /// </summary>
    static readonly float _ShopItem11_Coeff=ReadFloat("ShopItem11_Coeff");
    public             static float ShopItem11Coeff
    {
      get{return _ShopItem11_Coeff;}
    }
    /// <summary>
    /// Text values such as chainsawResult are kept as a Str built from the node's Value, with no
    /// further parsing. Any structure inside the text is left for the caller to interpret.
    /// </summary>
    static readonly ni.utils.str.Str _chainsawResult=                ReadString("chainsawResult");
    public             static ni.utils.str.Str ChainsawResult
    {
      get{return _chainsawResult;}
    }
    static readonly float _ShopItem2_Coeff=ReadFloat("ShopItem2_Coeff");
    /// <summary>
    /// Exposed as a method rather than a property, as are ShopNumberOfTabs, HelicopterAltitude,
    /// MapInfoPopupHideTimeout, BoosterProductionspeed, CriminalTagsAmount, EvidencesAmount,
    /// BoosterVehicleRunspeed, BoostersCount and MapInfoPopupShowTimeout. Callers must call it with
    /// parentheses. Each call returns the same readonly value fixed at initialization.
    /// </summary>
    public             static float ShopItem2Coeff()
    {
      return _ShopItem2_Coeff;
    }
    /// <summary>
    /// Read independently of ShopNumberOfTabs and of the ShopItemN_Coeff entries. A missing
    /// ShopItemsOnPage key reads as 0 instead of stopping initialization.
    /// </summary>
    static readonly int _ShopItemsOnPage=ReadInt("ShopItemsOnPage");
    public             static int ShopItemsOnPage
    {
      get{return _ShopItemsOnPage;}
    }
    /// <summary>
    /// This class only stores the number. ShopAvailableFromLevel, EvidenceAvailableFromLevel and
    /// the fbiFileNAllowedFromLevel keys are all plain ints read the same way, and no comparison
    /// against anything is made here.
    /// </summary>
    static readonly int _ShopAvailableFromLevel=ReadInt("ShopAvailableFromLevel");
    public             static int ShopAvailableFromLevel
    {
      get{return _ShopAvailableFromLevel;}
    }
    /// <summary>
    /// The helicopter values are all separate float keys, each defaulting to 0 on its own: run
    /// engine time, take-off time, landing time, stop engine time, landing distance and altitude.
    /// </summary>
    static readonly float _helicopterRunEngineTime=    ReadFloat("helicopterRunEngineTime");
    public             static float HelicopterRunEngineTime
    {
      get{return _helicopterRunEngineTime;}
    }
    /// <summary>
    /// Like chainsawCost, watercanonCost and dosimeterCost, this is read as text with ReadString
    /// rather than as a number. It is reached by LookupString and never appears in _intHashMap or
    /// _floatHashMap.
    /// </summary>
    static readonly ni.utils.str.Str _lightningtrapCost=                ReadString("lightningtrapCost");
    public             static ni.utils.str.Str LightningtrapCost
    {
      get{return _lightningtrapCost;}
    }
    static readonly float _ShopItem7_Coeff=ReadFloat("ShopItem7_Coeff");
    public             static float ShopItem7Coeff
    {
      get{return _ShopItem7_Coeff;}
    }
    /// <summary>
    /// Popup timings in this class are ints while the helicopter timings are floats. The declared
    /// type decides which Read helper parses the value and which map the constructor puts it in.
    /// </summary>
    static readonly int _timeToShowAchieveFoundPopup=ReadInt("timeToShowAchieveFoundPopup");
    public             static int TimeToShowAchieveFoundPopup
    {
      get{return _timeToShowAchieveFoundPopup;}
    }
    /// <summary>
    /// boosterWorkerAddTime and booster_worker_add are distinct int keys. LookupIntByName needs the
    /// exact spelling of whichever one is wanted.
    /// </summary>
    static readonly int _boosterWorkerAddTime=ReadInt("boosterWorkerAddTime");
    public             static int BoosterWorkerAddTime
    {
      get{return _boosterWorkerAddTime;}
    }
    /// <summary>
    /// The snake_case ints, such as living_area, place_audience, stage_fame, temple_zeus,
    /// protective_column1, book_ancestors, rising_stairs, heras_garden, idol_zeus, idol_power and
    /// fire_eternity, are read and stored exactly like the camelCase ones. Only the key text
    /// differs.
    /// </summary>
    static readonly int _living_area=ReadInt("living_area");
    public             static int LivingArea
    {
      get{return _living_area;}
    }
    /// <summary>
    /// The only boolean entry. ReadBool returns false when the key or its Value is missing.
    /// Otherwise it lowercases the text and calls Boolean.Parse, so True gives true, but text such
    /// as 1 or yes throws FormatException while the class is being initialized.
    /// </summary>
    static readonly bool _ShowLevelGuides=ReadBool("ShowLevelGuides");
    public             static bool ShowLevelGuides
    {
      get{return _ShowLevelGuides;}
    }
    /// <summary>
    /// watercanonResult and watercanonCost are two separate string keys. One can be present while
    /// the other reads as null.
    /// </summary>
    static readonly ni.utils.str.Str _watercanonResult=                ReadString("watercanonResult");
    public             static ni.utils.str.Str WatercanonResult
    {
      get{return _watercanonResult;}
    }
    /// <summary>
    /// An int read like the others. A non-numeric Value in the file is not rejected here; the field
    /// gets whatever NIMathUtils.TryParse leaves in its out argument.
    /// </summary>
    static readonly int _place_audience=ReadInt("place_audience");
    public             static int PlaceAudience
    {
      get{return _place_audience;}
    }
    static readonly int _booster_worker_add=    ReadInt("booster_worker_add");
    public             static int BoosterWorkerAdd
    {
      get{return _booster_worker_add;}
    }
    /// <summary>
    /// Registered under stage_fame in _intHashMap, so LookupIntByName("stage_fame") and StageFame
    /// return the same number.
    /// </summary>
    static readonly int _stage_fame=ReadInt("stage_fame");
    public             static int StageFame
    {
      get{return _stage_fame;}
    }
    /// <summary>
    /// Cost text stays unparsed. A caller needing a number from ChainsawCost has to parse the Str
    /// itself.
    /// </summary>
    static readonly ni.utils.str.Str _chainsawCost=                ReadString("chainsawCost");
    public             static ni.utils.str.Str ChainsawCost
    {
      get{return _chainsawCost;}
    }
    static readonly ni.utils.str.Str _lightningtrapResult=                ReadString("lightningtrapResult");
    public             static ni.utils.str.Str LightningtrapResult
    {
      get{return _lightningtrapResult;}
    }
    /// <summary>
    /// Registered as a float under helicopterLandingDistance, so LookupFloatByName with that text
    /// returns this same value.
    /// </summary>
    static readonly float _helicopterLandingDistance=    ReadFloat("helicopterLandingDistance");
    public             static float HelicopterLandingDistance
    {
      get{return _helicopterLandingDistance;}
    }
    static readonly int _ShopNumberOfTabs=ReadInt("ShopNumberOfTabs");
    /// <summary>
    /// A method rather than a property, like ShopItem2Coeff. Its result cannot change between
    /// calls, because _ShopNumberOfTabs is readonly and assigned only by its initializer.
    /// </summary>
    public             static int ShopNumberOfTabs()
    {
      return _ShopNumberOfTabs;
    }
    static readonly float _ShopItem0_Coeff=ReadFloat("ShopItem0_Coeff");
    public             static float ShopItem0Coeff
    {
      get{return _ShopItem0_Coeff;}
    }
    /// <summary>
    /// boosterRunspeedTime (an int) and booster_runspeed (a float) are different keys in different
    /// maps, even though the names look alike.
    /// </summary>
    static readonly int _boosterRunspeedTime=ReadInt("boosterRunspeedTime");
    public             static int BoosterRunspeedTime
    {
      get{return _boosterRunspeedTime;}
    }
    /// <summary>
    /// The jobspeed and runspeed floats come in parallel sets: plain, worker, boat, helicopter and
    /// vehicle. Each is a separate key, so one missing entry reads 0 without affecting its
    /// siblings.
    /// </summary>
    static readonly float _booster_worker_jobspeed=    ReadFloat("booster_worker_jobspeed");
    public             static float BoosterWorkerJobspeed
    {
      get{return _booster_worker_jobspeed;}
    }
    /// <summary>
    /// The speed floats, such as KangarooSpeed, PlaneSpeed, BearSpeed, CatSpeed, DogSpeed,
    /// TrainSpeed and the rest, each come from their own key. Each defaults to 0 when absent.
    /// </summary>
    static readonly float _KangarooSpeed=ReadFloat("KangarooSpeed");
    public             static float KangarooSpeed
    {
      get{return _KangarooSpeed;}
    }
    static readonly float _ShopItem5_Coeff=ReadFloat("ShopItem5_Coeff");
    public             static float ShopItem5Coeff
    {
      get{return _ShopItem5_Coeff;}
    }
    /// <summary>
    /// Part of a set running from biographyGroups1 to biographyGroups16. For each N there are
    /// matching biographyFriendsN and biographyFollowersN ints and three icon strings,
    /// biographyAchieveIcon0_N, 1_N and 2_N.
    /// </summary>
    static readonly int _biographyGroups5=ReadInt("biographyGroups5");
    public             static int BiographyGroups5
    {
      get{return _biographyGroups5;}
    }
    /// <summary>
    /// An int delay key. It is registered under the same capitalised text,
    /// LevelCompletedEventDelay, so a name lookup must use that spelling.
    /// </summary>
    static readonly int _LevelCompletedEventDelay=    ReadInt("LevelCompletedEventDelay");
    public             static int LevelCompletedEventDelay
    {
      get{return _LevelCompletedEventDelay;}
    }
    static readonly float _PlaneSpeed=ReadFloat("PlaneSpeed");
    public             static float PlaneSpeed
    {
      get{return _PlaneSpeed;}
    }
    static readonly int _temple_zeus=ReadInt("temple_zeus");
    public             static int TempleZeus
    {
      get{return _temple_zeus;}
    }
    /// <summary>
    /// The booster timing ints (worker run speed time, worker job speed time, job speed time,
    /// produce time, gather time, wood time, stone time and production speed time) are read one by
    /// one. No shared default or ordering exists between them.
    /// </summary>
    static readonly int _boosterWorkerRunspeedTime=    ReadInt("boosterWorkerRunspeedTime");
    public             static int BoosterWorkerRunspeedTime
    {
      get{return _boosterWorkerRunspeedTime;}
    }
    static readonly float _BearSpeed=ReadFloat("BearSpeed");
    public             static float BearSpeed
    {
      get{return _BearSpeed;}
    }
    static readonly float _CatSpeed=ReadFloat("CatSpeed");
    public             static float CatSpeed
    {
      get{return _CatSpeed;}
    }
    static readonly float _GoodDogSpeed=ReadFloat("GoodDogSpeed");
    public             static float GoodDogSpeed
    {
      get{return _GoodDogSpeed;}
    }
    /// <summary>
    /// Icon keys follow the pattern biographyAchieveIconA_N, with A from 0 to 2 and N from 1 to 16.
    /// The property name drops the underscore, so key biographyAchieveIcon1_7 becomes
    /// BiographyAchieveIcon17.
    /// </summary>
    static readonly ni.utils.str.Str _biographyAchieveIcon1_7=                ReadString("biographyAchieveIcon1_7");
    public             static ni.utils.str.Str BiographyAchieveIcon17
    {
      get{return _biographyAchieveIcon1_7;}
    }
    /// <summary>
    /// A string, while boosterStoneAmuletIncValue and boosterStoneTime are ints. The three share
    /// only a name prefix and are read and registered separately.
    /// </summary>
    static readonly ni.utils.str.Str _boosterStoneAmuletVariable=                ReadString("boosterStoneAmuletVariable");
    public             static ni.utils.str.Str BoosterStoneAmuletVariable
    {
      get{return _boosterStoneAmuletVariable;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon1_6=                ReadString("biographyAchieveIcon1_6");
    public             static ni.utils.str.Str BiographyAchieveIcon16
    {
      get{return _biographyAchieveIcon1_6;}
    }
    static readonly float _booster_jobspeed=    ReadFloat("booster_jobspeed");
    public             static float BoosterJobspeed
    {
      get{return _booster_jobspeed;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon1_5=                ReadString("biographyAchieveIcon1_5");
    public             static ni.utils.str.Str BiographyAchieveIcon15
    {
      get{return _biographyAchieveIcon1_5;}
    }
    static readonly float _helicopterAltitude=    ReadFloat("helicopterAltitude");
    /// <summary>
    /// A method, not a property, though it only returns a readonly float fixed at type
    /// initialization.
    /// </summary>
    public             static float HelicopterAltitude()
    {
      return _helicopterAltitude;
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon1_4=                ReadString("biographyAchieveIcon1_4");
    public             static ni.utils.str.Str BiographyAchieveIcon14
    {
      get{return _biographyAchieveIcon1_4;}
    }
    static readonly float _booster_boat_jobspeed=    ReadFloat("booster_boat_jobspeed");
    public             static float BoosterBoatJobspeed
    {
      get{return _booster_boat_jobspeed;}
    }
    /// <summary>
    /// protective_column1 and protective_column2 are separate int keys, not elements of an array.
    /// Adding a third needs its own field, getter and constructor entry.
    /// </summary>
    static readonly int _protective_column2=ReadInt("protective_column2");
    public             static int ProtectiveColumn2
    {
      get{return _protective_column2;}
    }
    static readonly int _biographyGroups6=    ReadInt("biographyGroups6");
    public             static int BiographyGroups6
    {
      get{return _biographyGroups6;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon1_3=                ReadString("biographyAchieveIcon1_3");
    public             static ni.utils.str.Str BiographyAchieveIcon13
    {
      get{return _biographyAchieveIcon1_3;}
    }
    /// <summary>
    /// watercanonCost sits with the other cost strings. Its map entry is in _strHashMap, and it is
    /// null there if the file lacks the key.
    /// </summary>
    static readonly ni.utils.str.Str _watercanonCost=                ReadString("watercanonCost");
    public             static ni.utils.str.Str WatercanonCost
    {
      get{return _watercanonCost;}
    }
    static readonly float _PandaSpeed=ReadFloat("PandaSpeed");
    public             static float PandaSpeed
    {
      get{return _PandaSpeed;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon1_2=                ReadString("biographyAchieveIcon1_2");
    public             static ni.utils.str.Str BiographyAchieveIcon12
    {
      get{return _biographyAchieveIcon1_2;}
    }
    static readonly float _booster_runspeed=    ReadFloat("booster_runspeed");
    public             static float BoosterRunspeed
    {
      get{return _booster_runspeed;}
    }
    /// <summary>
    /// fbiFile1AllowedFromLevel through fbiFile7AllowedFromLevel are seven separate keys, declared
    /// out of numeric order. fbiFilesMinIndex and fbiFilesMaxIndex are two further ints, and this
    /// class does not relate the two groups.
    /// </summary>
    static readonly int _fbiFile4AllowedFromLevel=ReadInt("fbiFile4AllowedFromLevel");
    public             static int FbiFile4AllowedFromLevel
    {
      get{return _fbiFile4AllowedFromLevel;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon1_1=                ReadString("biographyAchieveIcon1_1");
    public             static ni.utils.str.Str BiographyAchieveIcon11
    {
      get{return _biographyAchieveIcon1_1;}
    }
    /// <summary>
    /// One of many speed floats read with ReadFloat. An absent CharacterSpeed key gives 0f, since
    /// ReadFloat returns the int literal 0, which converts to float.
    /// </summary>
    static readonly float _CharacterSpeed=ReadFloat("CharacterSpeed");
    public             static float CharacterSpeed
    {
      get{return _CharacterSpeed;}
    }
    static readonly int _protective_column1=ReadInt("protective_column1");
    public             static int ProtectiveColumn1
    {
      get{return _protective_column1;}
    }
    static readonly float _BoatSpeed=ReadFloat("BoatSpeed");
    public             static float BoatSpeed
    {
      get{return _BoatSpeed;}
    }
    static readonly float _helicopterTakeOffTime=    ReadFloat("helicopterTakeOffTime");
    public             static float HelicopterTakeOffTime
    {
      get{return _helicopterTakeOffTime;}
    }
    static readonly float _DogSpeed=ReadFloat("DogSpeed");
    public             static float DogSpeed
    {
      get{return _DogSpeed;}
    }
    static readonly int _fbiFile1AllowedFromLevel=ReadInt("fbiFile1AllowedFromLevel");
    public             static int FbiFile1AllowedFromLevel
    {
      get{return _fbiFile1AllowedFromLevel;}
    }
    static readonly int _biographyGroups7=ReadInt("biographyGroups7");
    public             static int BiographyGroups7
    {
      get{return _biographyGroups7;}
    }
    /// <summary>
    /// Same reader and fallback as the other fbiFileNAllowedFromLevel entries. The extra spaces
    /// before ReadInt do not change anything.
    /// </summary>
    static readonly int _fbiFile6AllowedFromLevel=    ReadInt("fbiFile6AllowedFromLevel");
    public             static int FbiFile6AllowedFromLevel
    {
      get{return _fbiFile6AllowedFromLevel;}
    }
    static readonly int _book_ancestors=ReadInt("book_ancestors");
    public             static int BookAncestors
    {
      get{return _book_ancestors;}
    }
    static readonly float _ShopItem6_Coeff=ReadFloat("ShopItem6_Coeff");
    public             static float ShopItem6Coeff
    {
      get{return _ShopItem6_Coeff;}
    }
    /// <summary>
    /// Read as an int, unlike boosterWoodAmuletVariable, which is read as a string. LookupInt finds
    /// this one and LookupString finds the other.
    /// </summary>
    static readonly int _boosterWoodAmuletIncValue=ReadInt("boosterWoodAmuletIncValue");
    public             static int BoosterWoodAmuletIncValue
    {
      get{return _boosterWoodAmuletIncValue;}
    }
    static readonly float _MedicSpeed=ReadFloat("MedicSpeed");
    public             static float MedicSpeed
    {
      get{return _MedicSpeed;}
    }
    static readonly float _ShopItem9_Coeff=    ReadFloat("ShopItem9_Coeff");
    public             static float ShopItem9Coeff
    {
      get{return _ShopItem9_Coeff;}
    }
    /// <summary>
    /// The stone counterpart of boosterWoodAmuletIncValue, read and registered the same way in
    /// _intHashMap.
    /// </summary>
    static readonly int _boosterStoneAmuletIncValue=    ReadInt("boosterStoneAmuletIncValue");
    public             static int BoosterStoneAmuletIncValue
    {
      get{return _boosterStoneAmuletIncValue;}
    }
    static readonly int _rising_stairs=ReadInt("rising_stairs");
    public             static int RisingStairs
    {
      get{return _rising_stairs;}
    }
    /// <summary>
    /// An int registered under the capitalised text TimeoutBuildingIncome. Name lookups must pass
    /// that exact text.
    /// </summary>
    static readonly int _TimeoutBuildingIncome=    ReadInt("TimeoutBuildingIncome");
    public             static int TimeoutBuildingIncome
    {
      get{return _TimeoutBuildingIncome;}
    }
    static readonly int _biographyGroups3=ReadInt("biographyGroups3");
    public             static int BiographyGroups3
    {
      get{return _biographyGroups3;}
    }
    /// <summary>
    /// Read independently of fbiFilesMaxIndex. Either one is 0 if its key is absent, and the class
    /// keeps both exactly as read.
    /// </summary>
    static readonly int _fbiFilesMinIndex=ReadInt("fbiFilesMinIndex");
    public             static int FbiFilesMinIndex
    {
      get{return _fbiFilesMinIndex;}
    }
    /// <summary>
    /// A float offset, while mapInfoPopupOffsetY is an int. The two need different Lookup methods
    /// by name.
    /// </summary>
    static readonly float _levelInfoPopupOffsetY=        ReadFloat("levelInfoPopupOffsetY");
    public             static float LevelInfoPopupOffsetY
    {
      get{return _levelInfoPopupOffsetY;}
    }
    static readonly int _heras_garden=ReadInt("heras_garden");
    public             static int HerasGarden
    {
      get{return _heras_garden;}
    }
    static readonly float _WorkerSpeed=ReadFloat("WorkerSpeed");
    public             static float WorkerSpeed
    {
      get{return _WorkerSpeed;}
    }
    static readonly float _ShopItem4_Coeff=    ReadFloat("ShopItem4_Coeff");
    public             static float ShopItem4Coeff
    {
      get{return _ShopItem4_Coeff;}
    }
    static readonly float _booster_helicopter_jobspeed=    ReadFloat("booster_helicopter_jobspeed");
    public             static float BoosterHelicopterJobspeed
    {
      get{return _booster_helicopter_jobspeed;}
    }
    static readonly int _mapInfoPopupHideTimeout=    ReadInt("mapInfoPopupHideTimeout");
    /// <summary>
    /// A method returning the hide timeout for the map popup; the show timeout is also a method,
    /// MapInfoPopupShowTimeout. The offset, by contrast, is the property MapInfoPopupOffsetY.
    /// </summary>
    public             static int MapInfoPopupHideTimeout()
    {
      return _mapInfoPopupHideTimeout;
    }
    static readonly int _boosterWorkerJobspeedTime=    ReadInt("boosterWorkerJobspeedTime");
    public             static int BoosterWorkerJobspeedTime
    {
      get{return _boosterWorkerJobspeedTime;}
    }
    static readonly float _booster_productionspeed=    ReadFloat("booster_productionspeed");
    /// <summary>
    /// A method over the float booster_productionspeed. boosterProductionspeedTime is a separate
    /// int exposed as a property.
    /// </summary>
    public             static float BoosterProductionspeed()
    {
      return _booster_productionspeed;
    }
    /// <summary>
    /// An int count stored as read. A missing key makes it 0.
    /// </summary>
    static readonly int _maxWorkerIconsToShow=ReadInt("maxWorkerIconsToShow");
    public             static int MaxWorkerIconsToShow
    {
      get{return _maxWorkerIconsToShow;}
    }
    static readonly float _AgentSpeed=ReadFloat("AgentSpeed");
    public             static float AgentSpeed
    {
      get{return _AgentSpeed;}
    }
    static readonly int _fbiFile5AllowedFromLevel=ReadInt("fbiFile5AllowedFromLevel");
    public             static int FbiFile5AllowedFromLevel
    {
      get{return _fbiFile5AllowedFromLevel;}
    }
    static readonly int _idol_zeus=ReadInt("idol_zeus");
    public             static int IdolZeus
    {
      get{return _idol_zeus;}
    }
    static readonly int _fbiFile2AllowedFromLevel=    ReadInt("fbiFile2AllowedFromLevel");
    public             static int FbiFile2AllowedFromLevel
    {
      get{return _fbiFile2AllowedFromLevel;}
    }
    /// <summary>
    /// Spelled Evidence in the singular, while EvidencesAmount uses the plural. Name lookups need
    /// the exact text of each.
    /// </summary>
    static readonly int _EvidenceAvailableFromLevel=ReadInt("EvidenceAvailableFromLevel");
    public             static int EvidenceAvailableFromLevel
    {
      get{return _EvidenceAvailableFromLevel;}
    }
    static readonly float _booster_vehicle_jobspeed=    ReadFloat("booster_vehicle_jobspeed");
    public             static float BoosterVehicleJobspeed
    {
      get{return _booster_vehicle_jobspeed;}
    }
    /// <summary>
    /// The upper companion of fbiFilesMinIndex, also registered in _intHashMap.
    /// </summary>
    static readonly int _fbiFilesMaxIndex=ReadInt("fbiFilesMaxIndex");
    public             static int FbiFilesMaxIndex
    {
      get{return _fbiFilesMaxIndex;}
    }
    /// <summary>
    /// One of the row-0 icon strings. A missing key leaves this null, and the same null is stored
    /// in _strHashMap.
    /// </summary>
    static readonly ni.utils.str.Str _biographyAchieveIcon0_6=                ReadString("biographyAchieveIcon0_6");
    public             static ni.utils.str.Str BiographyAchieveIcon06
    {
      get{return _biographyAchieveIcon0_6;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon0_7=                ReadString("biographyAchieveIcon0_7");
    public             static ni.utils.str.Str BiographyAchieveIcon07
    {
      get{return _biographyAchieveIcon0_7;}
    }
    static readonly float _HelicopterSpeed=ReadFloat("HelicopterSpeed");
    public             static float HelicopterSpeed
    {
      get{return _HelicopterSpeed;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon0_4=                ReadString("biographyAchieveIcon0_4");
    public             static ni.utils.str.Str BiographyAchieveIcon04
    {
      get{return _biographyAchieveIcon0_4;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon0_5=                ReadString("biographyAchieveIcon0_5");
    public             static ni.utils.str.Str BiographyAchieveIcon05
    {
      get{return _biographyAchieveIcon0_5;}
    }
    static readonly int _CriminalTagsAmount=ReadInt("CriminalTagsAmount");
    /// <summary>
    /// A method over an int, registered as CriminalTagsAmount in _intHashMap for name lookups.
    /// </summary>
    public             static int CriminalTagsAmount()
    {
      return _CriminalTagsAmount;
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon0_2=                ReadString("biographyAchieveIcon0_2");
    public             static ni.utils.str.Str BiographyAchieveIcon02
    {
      get{return _biographyAchieveIcon0_2;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon0_3=                ReadString("biographyAchieveIcon0_3");
    public             static ni.utils.str.Str BiographyAchieveIcon03
    {
      get{return _biographyAchieveIcon0_3;}
    }
    /// <summary>
    /// biographyFriendsN ints run from 1 to 16. The first seven are scattered among other keys, and
    /// 8 to 16 come in grouped blocks near the end.
    /// </summary>
    static readonly int _biographyFriends1=    ReadInt("biographyFriends1");
    public             static int BiographyFriends1
    {
      get{return _biographyFriends1;}
    }
    /// <summary>
    /// personBiographyMinIndex and personBiographyMaxIndex are read separately. Each falls back to
    /// 0 on its own if missing.
    /// </summary>
    static readonly int _personBiographyMinIndex=ReadInt("personBiographyMinIndex");
    public             static int PersonBiographyMinIndex
    {
      get{return _personBiographyMinIndex;}
    }
    static readonly float _booster_helicopter_runspeed=    ReadFloat("booster_helicopter_runspeed");
    public             static float BoosterHelicopterRunspeed
    {
      get{return _booster_helicopter_runspeed;}
    }
    static readonly int _biographyFriends2=    ReadInt("biographyFriends2");
    public             static int BiographyFriends2
    {
      get{return _biographyFriends2;}
    }
    static readonly int _personBiographyMaxIndex=ReadInt("personBiographyMaxIndex");
    public             static int PersonBiographyMaxIndex
    {
      get{return _personBiographyMaxIndex;}
    }
    static readonly int _biographyFriends3=ReadInt("biographyFriends3");
    public             static int BiographyFriends3
    {
      get{return _biographyFriends3;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon0_1=                ReadString("biographyAchieveIcon0_1");
    public             static ni.utils.str.Str BiographyAchieveIcon01
    {
      get{return _biographyAchieveIcon0_1;}
    }
    static readonly int _fbiFile7AllowedFromLevel=ReadInt("fbiFile7AllowedFromLevel");
    public             static int FbiFile7AllowedFromLevel
    {
      get{return _fbiFile7AllowedFromLevel;}
    }
    static readonly int _biographyFriends4=ReadInt("biographyFriends4");
    public             static int BiographyFriends4
    {
      get{return _biographyFriends4;}
    }
    static readonly int _boosterProduceTime=ReadInt("boosterProduceTime");
    public             static int BoosterProduceTime
    {
      get{return _boosterProduceTime;}
    }
    static readonly float _ShopItem8_Coeff=ReadFloat("ShopItem8_Coeff");
    public             static float ShopItem8Coeff
    {
      get{return _ShopItem8_Coeff;}
    }
    static readonly int _biographyFriends5=ReadInt("biographyFriends5");
    public             static int BiographyFriends5
    {
      get{return _biographyFriends5;}
    }
    static readonly int _buyWorkerTime=ReadInt("buyWorkerTime");
    public             static int BuyWorkerTime
    {
      get{return _buyWorkerTime;}
    }
    static readonly int _EvidencesAmount=ReadInt("EvidencesAmount");
    /// <summary>
    /// A method over an int, registered under the plural key EvidencesAmount.
    /// </summary>
    public             static int EvidencesAmount()
    {
      return _EvidencesAmount;
    }
    static readonly int _biographyFriends6=ReadInt("biographyFriends6");
    public             static int BiographyFriends6
    {
      get{return _biographyFriends6;}
    }
    /// <summary>
    /// The menu button popup, like the level info popup, has separate show and hide timeout ints.
    /// Only the map popup exposes its timeouts as methods.
    /// </summary>
    static readonly int _menuButtonInfoPopupHideTimeout=    ReadInt("menuButtonInfoPopupHideTimeout");
    public             static int MenuButtonInfoPopupHideTimeout
    {
      get{return _menuButtonInfoPopupHideTimeout;}
    }
    static readonly int _biographyFriends7=ReadInt("biographyFriends7");
    public             static int BiographyFriends7
    {
      get{return _biographyFriends7;}
    }
    static readonly float _BulldozerSpeed=ReadFloat("BulldozerSpeed");
    public             static float BulldozerSpeed
    {
      get{return _BulldozerSpeed;}
    }
    /// <summary>
    /// Read with ReadString like the other Result keys. dosimeterCost is read the same way further
    /// down.
    /// </summary>
    static readonly ni.utils.str.Str _dosimeterResult=                ReadString("dosimeterResult");
    public             static ni.utils.str.Str DosimeterResult
    {
      get{return _dosimeterResult;}
    }
    /// <summary>
    /// An int lifetime stored as read. Type checks stop at the declared int, so a fractional value
    /// in the file goes through the int overload of TryParse.
    /// </summary>
    static readonly int _boosterInfoPopupLifetime=ReadInt("boosterInfoPopupLifetime");
    public             static int BoosterInfoPopupLifetime
    {
      get{return _boosterInfoPopupLifetime;}
    }
    static readonly int _biographyGroups2=ReadInt("biographyGroups2");
    public             static int BiographyGroups2
    {
      get{return _biographyGroups2;}
    }
    static readonly int _boosterStoneTime=ReadInt("boosterStoneTime");
    public             static int BoosterStoneTime
    {
      get{return _boosterStoneTime;}
    }
    static readonly int _idol_power=ReadInt("idol_power");
    public             static int IdolPower
    {
      get{return _idol_power;}
    }
    static readonly float _TrainSpeed=ReadFloat("TrainSpeed");
    public             static float TrainSpeed
    {
      get{return _TrainSpeed;}
    }
    /// <summary>
    /// Kept as one Str holding the node's full text. Nothing here splits it into separate roles.
    /// </summary>
    static readonly ni.utils.str.Str _chainsawTargetRoles=                ReadString("chainsawTargetRoles");
    public             static ni.utils.str.Str ChainsawTargetRoles
    {
      get{return _chainsawTargetRoles;}
    }
    static readonly int _biographyGroups4=ReadInt("biographyGroups4");
    public             static int BiographyGroups4
    {
      get{return _biographyGroups4;}
    }
    static readonly float _PolicemanSpeed=    ReadFloat("PolicemanSpeed");
    public             static float PolicemanSpeed
    {
      get{return _PolicemanSpeed;}
    }
    static readonly ni.utils.str.Str _dosimeterCost=                ReadString("dosimeterCost");
    public             static ni.utils.str.Str DosimeterCost
    {
      get{return _dosimeterCost;}
    }
    static readonly int _biographyFollowers2=ReadInt("biographyFollowers2");
    public             static int BiographyFollowers2
    {
      get{return _biographyFollowers2;}
    }
    static readonly float _LiftCabineSpeed=ReadFloat("LiftCabineSpeed");
    public             static float LiftCabineSpeed
    {
      get{return _LiftCabineSpeed;}
    }
    /// <summary>
    /// The level info popup has update, show and hide timeouts plus a float offset. All four are
    /// independent keys.
    /// </summary>
    static readonly int _levelInfoPopupShowTimeout=ReadInt("levelInfoPopupShowTimeout");
    public             static int LevelInfoPopupShowTimeout
    {
      get{return _levelInfoPopupShowTimeout;}
    }
    static readonly int _biographyFollowers3=ReadInt("biographyFollowers3");
    public             static int BiographyFollowers3
    {
      get{return _biographyFollowers3;}
    }
    static readonly int _boosterGatherTime=ReadInt("boosterGatherTime");
    public             static int BoosterGatherTime
    {
      get{return _boosterGatherTime;}
    }
    static readonly float _ShopItem3_Coeff=ReadFloat("ShopItem3_Coeff");
    public             static float ShopItem3Coeff
    {
      get{return _ShopItem3_Coeff;}
    }
    static readonly float _helicopterLandingTime=    ReadFloat("helicopterLandingTime");
    public             static float HelicopterLandingTime
    {
      get{return _helicopterLandingTime;}
    }
    static readonly int _biographyGroups1=ReadInt("biographyGroups1");
    public             static int BiographyGroups1
    {
      get{return _biographyGroups1;}
    }
    static readonly float _FiremanSpeed=ReadFloat("FiremanSpeed");
    public             static float FiremanSpeed
    {
      get{return _FiremanSpeed;}
    }
    static readonly int _boosterWoodTime=ReadInt("boosterWoodTime");
    public             static int BoosterWoodTime
    {
      get{return _boosterWoodTime;}
    }
    static readonly int _biographyFollowers1=ReadInt("biographyFollowers1");
    public             static int BiographyFollowers1
    {
      get{return _biographyFollowers1;}
    }
    static readonly int _biographyFollowers6=ReadInt("biographyFollowers6");
    public             static int BiographyFollowers6
    {
      get{return _biographyFollowers6;}
    }
    static readonly int _menuButtonInfoPopupShowTimeout=    ReadInt("menuButtonInfoPopupShowTimeout");
    public             static int MenuButtonInfoPopupShowTimeout
    {
      get{return _menuButtonInfoPopupShowTimeout;}
    }
    static readonly int _biographyFollowers7=ReadInt("biographyFollowers7");
    public             static int BiographyFollowers7
    {
      get{return _biographyFollowers7;}
    }
    /// <summary>
    /// An int, distinct from the float booster_productionspeed behind BoosterProductionspeed().
    /// </summary>
    static readonly int _boosterProductionspeedTime=    ReadInt("boosterProductionspeedTime");
    public             static int BoosterProductionspeedTime
    {
      get{return _boosterProductionspeedTime;}
    }
    static readonly float _booster_vehicle_runspeed=    ReadFloat("booster_vehicle_runspeed");
    /// <summary>
    /// A method, although its sibling BoosterVehicleJobspeed is a property. Both return readonly
    /// floats read once.
    /// </summary>
    public             static float BoosterVehicleRunspeed()
    {
      return _booster_vehicle_runspeed;
    }
    static readonly int _biographyFollowers4=ReadInt("biographyFollowers4");
    public             static int BiographyFollowers4
    {
      get{return _biographyFollowers4;}
    }
    /// <summary>
    /// The string partner of BoosterWoodAmuletIncValue. It is null if its key is missing.
    /// </summary>
    static readonly ni.utils.str.Str _boosterWoodAmuletVariable=                ReadString("boosterWoodAmuletVariable");
    public             static ni.utils.str.Str BoosterWoodAmuletVariable
    {
      get{return _boosterWoodAmuletVariable;}
    }
    static readonly int _fbiFile3AllowedFromLevel=ReadInt("fbiFile3AllowedFromLevel");
    public             static int FbiFile3AllowedFromLevel
    {
      get{return _fbiFile3AllowedFromLevel;}
    }
    static readonly int _biographyFollowers5=ReadInt("biographyFollowers5");
    public             static int BiographyFollowers5
    {
      get{return _biographyFollowers5;}
    }
    static readonly float _ShopItem1_Coeff=ReadFloat("ShopItem1_Coeff");
    public             static float ShopItem1Coeff
    {
      get{return _ShopItem1_Coeff;}
    }
    static readonly float _booster_worker_runspeed=    ReadFloat("booster_worker_runspeed");
    public             static float BoosterWorkerRunspeed
    {
      get{return _booster_worker_runspeed;}
    }
    static readonly float _helicopterStopEngineTime=    ReadFloat("helicopterStopEngineTime");
    public             static float HelicopterStopEngineTime
    {
      get{return _helicopterStopEngineTime;}
    }
    static readonly int _boostersCount=ReadInt("boostersCount");
    /// <summary>
    /// A method over an int, registered as boostersCount in _intHashMap.
    /// </summary>
    public             static int BoostersCount()
    {
      return _boostersCount;
    }
    static readonly int _boosterJobspeedTime=ReadInt("boosterJobspeedTime");
    public             static int BoosterJobspeedTime
    {
      get{return _boosterJobspeedTime;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon2_4=                ReadString("biographyAchieveIcon2_4");
    public             static ni.utils.str.Str BiographyAchieveIcon24
    {
      get{return _biographyAchieveIcon2_4;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon2_5=                ReadString("biographyAchieveIcon2_5");
    public             static ni.utils.str.Str BiographyAchieveIcon25
    {
      get{return _biographyAchieveIcon2_5;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon2_6=                ReadString("biographyAchieveIcon2_6");
    public             static ni.utils.str.Str BiographyAchieveIcon26
    {
      get{return _biographyAchieveIcon2_6;}
    }
    static readonly int _levelInfoPopupHideTimeout=    ReadInt("levelInfoPopupHideTimeout");
    public             static int LevelInfoPopupHideTimeout
    {
      get{return _levelInfoPopupHideTimeout;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon2_7=                ReadString("biographyAchieveIcon2_7");
    public             static ni.utils.str.Str BiographyAchieveIcon27
    {
      get{return _biographyAchieveIcon2_7;}
    }
    static readonly int _fire_eternity=ReadInt("fire_eternity");
    public             static int FireEternity
    {
      get{return _fire_eternity;}
    }
    static readonly int _WorkerIdleTimeAfterJob=ReadInt("WorkerIdleTimeAfterJob");
    public             static int WorkerIdleTimeAfterJob
    {
      get{return _WorkerIdleTimeAfterJob;}
    }
    /// <summary>
    /// Read as an int, unlike the other OffsetY values, which are floats.
    /// LookupIntByName("mapInfoPopupOffsetY") finds it; LookupFloat on the same text does not.
    /// </summary>
    static readonly int _mapInfoPopupOffsetY=ReadInt("mapInfoPopupOffsetY");
    public             static int MapInfoPopupOffsetY
    {
      get{return _mapInfoPopupOffsetY;}
    }
    static readonly int _mapInfoPopupShowTimeout=ReadInt("mapInfoPopupShowTimeout");
    /// <summary>
    /// A method over an int, like MapInfoPopupHideTimeout.
    /// </summary>
    public             static int MapInfoPopupShowTimeout()
    {
      return _mapInfoPopupShowTimeout;
    }
    /// <summary>
    /// The key comment is read like any other string entry and registered in _strHashMap, so
    /// LookupStringByName("comment") returns it, or null if absent.
    /// </summary>
    static readonly ni.utils.str.Str _comment=ReadString("comment");
    public             static ni.utils.str.Str Comment
    {
      get{return _comment;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon2_1=                ReadString("biographyAchieveIcon2_1");
    public             static ni.utils.str.Str BiographyAchieveIcon21
    {
      get{return _biographyAchieveIcon2_1;}
    }
    static readonly float _ShopItem10_Coeff=    ReadFloat("ShopItem10_Coeff");
    public             static float ShopItem10Coeff
    {
      get{return _ShopItem10_Coeff;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon2_2=                ReadString("biographyAchieveIcon2_2");
    public             static ni.utils.str.Str BiographyAchieveIcon22
    {
      get{return _biographyAchieveIcon2_2;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon2_3=                ReadString("biographyAchieveIcon2_3");
    public             static ni.utils.str.Str BiographyAchieveIcon23
    {
      get{return _biographyAchieveIcon2_3;}
    }
    /// <summary>
    /// Entries for N = 8 to 16 are grouped. For each N there are three ints (biographyFriendsN,
    /// biographyFollowersN, biographyGroupsN), then three icon strings (biographyAchieveIcon0_N,
    /// 1_N, 2_N). The constructor registers them in the same grouped order.
    /// </summary>
    static readonly int _biographyFriends8=     ReadInt("biographyFriends8");
    public             static int BiographyFriends8
    {
      get{return _biographyFriends8;}
    }
    static readonly int _biographyFollowers8=   ReadInt("biographyFollowers8");
    public             static int BiographyFollowers8
    {
      get{return _biographyFollowers8;}
    }
    static readonly int _biographyGroups8=        ReadInt("biographyGroups8");
    public             static int BiographyGroups8
    {
      get{return _biographyGroups8;}
    }
    /// <summary>
    /// Property names join the two numbers: key biographyAchieveIcon0_8 becomes
    /// BiographyAchieveIcon08.
    /// </summary>
    static readonly ni.utils.str.Str _biographyAchieveIcon0_8=  ReadString("biographyAchieveIcon0_8");
    public             static ni.utils.str.Str BiographyAchieveIcon08
    {
      get{return _biographyAchieveIcon0_8;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon1_8=  ReadString("biographyAchieveIcon1_8");
    public             static ni.utils.str.Str BiographyAchieveIcon18
    {
      get{return _biographyAchieveIcon1_8;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon2_8=  ReadString("biographyAchieveIcon2_8");
    public             static ni.utils.str.Str BiographyAchieveIcon28
    {
      get{return _biographyAchieveIcon2_8;}
    }

    /// <summary>
    /// Same block of six keys as N = 8, with N = 9.
    /// </summary>
    static readonly int _biographyFriends9=     ReadInt("biographyFriends9");
    public             static int BiographyFriends9
    {
      get{return _biographyFriends9;}
    }
    static readonly int _biographyFollowers9=   ReadInt("biographyFollowers9");
    public             static int BiographyFollowers9
    {
      get{return _biographyFollowers9;}
    }
    static readonly int _biographyGroups9=        ReadInt("biographyGroups9");
    public             static int BiographyGroups9
    {
      get{return _biographyGroups9;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon0_9=  ReadString("biographyAchieveIcon0_9");
    public             static ni.utils.str.Str BiographyAchieveIcon09
    {
      get{return _biographyAchieveIcon0_9;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon1_9=  ReadString("biographyAchieveIcon1_9");
    public             static ni.utils.str.Str BiographyAchieveIcon19
    {
      get{return _biographyAchieveIcon1_9;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon2_9=  ReadString("biographyAchieveIcon2_9");
    public             static ni.utils.str.Str BiographyAchieveIcon29
    {
      get{return _biographyAchieveIcon2_9;}
    }    

    /// <summary>
    /// From N = 10 the joined property names get longer, so reading the key string is the reliable
    /// way to tell which slot a getter returns.
    /// </summary>
    static readonly int _biographyFriends10=     ReadInt("biographyFriends10");
    public             static int BiographyFriends10
    {
      get{return _biographyFriends10;}
    }
    static readonly int _biographyFollowers10=   ReadInt("biographyFollowers10");
    public             static int BiographyFollowers10
    {
      get{return _biographyFollowers10;}
    }
    static readonly int _biographyGroups10=        ReadInt("biographyGroups10");
    public             static int BiographyGroups10
    {
      get{return _biographyGroups10;}
    }
    /// <summary>
    /// Key biographyAchieveIcon0_10 becomes BiographyAchieveIcon010, and biographyAchieveIcon1_10
    /// becomes BiographyAchieveIcon110. The latter is distinct from BiographyAchieveIcon11, whose
    /// key is biographyAchieveIcon1_1.
    /// </summary>
    static readonly ni.utils.str.Str _biographyAchieveIcon0_10=  ReadString("biographyAchieveIcon0_10");
    public             static ni.utils.str.Str BiographyAchieveIcon010
    {
      get{return _biographyAchieveIcon0_10;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon1_10=  ReadString("biographyAchieveIcon1_10");
    public             static ni.utils.str.Str BiographyAchieveIcon110
    {
      get{return _biographyAchieveIcon1_10;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon2_10=  ReadString("biographyAchieveIcon2_10");
    public             static ni.utils.str.Str BiographyAchieveIcon210
    {
      get{return _biographyAchieveIcon2_10;}
    }

    static readonly int _biographyFriends11=     ReadInt("biographyFriends11");
    public             static int BiographyFriends11
    {
      get{return _biographyFriends11;}
    }
    static readonly int _biographyFollowers11=   ReadInt("biographyFollowers11");
    public             static int BiographyFollowers11
    {
      get{return _biographyFollowers11;}
    }
    static readonly int _biographyGroups11=        ReadInt("biographyGroups11");
    public             static int BiographyGroups11
    {
      get{return _biographyGroups11;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon0_11=  ReadString("biographyAchieveIcon0_11");
    public             static ni.utils.str.Str BiographyAchieveIcon011
    {
      get{return _biographyAchieveIcon0_11;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon1_11=  ReadString("biographyAchieveIcon1_11");
    /// <summary>
    /// BiographyAchieveIcon111 reads key biographyAchieveIcon1_11, while BiographyAchieveIcon11
    /// reads biographyAchieveIcon1_1. No key of the form biographyAchieveIcon11_1 exists, so the
    /// joined names do not collide within this class.
    /// </summary>
    public             static ni.utils.str.Str BiographyAchieveIcon111
    {
      get{return _biographyAchieveIcon1_11;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon2_11=  ReadString("biographyAchieveIcon2_11");
    public             static ni.utils.str.Str BiographyAchieveIcon211
    {
      get{return _biographyAchieveIcon2_11;}
    }

    static readonly int _biographyFriends12=     ReadInt("biographyFriends12");
    public             static int BiographyFriends12
    {
      get{return _biographyFriends12;}
    }
    static readonly int _biographyFollowers12=   ReadInt("biographyFollowers12");
    public             static int BiographyFollowers12
    {
      get{return _biographyFollowers12;}
    }
    static readonly int _biographyGroups12=        ReadInt("biographyGroups12");
    public             static int BiographyGroups12
    {
      get{return _biographyGroups12;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon0_12=  ReadString("biographyAchieveIcon0_12");
    public             static ni.utils.str.Str BiographyAchieveIcon012
    {
      get{return _biographyAchieveIcon0_12;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon1_12=  ReadString("biographyAchieveIcon1_12");
    /// <summary>
    /// BiographyAchieveIcon112 is the row-1 icon for N = 12, key biographyAchieveIcon1_12.
    /// </summary>
    public             static ni.utils.str.Str BiographyAchieveIcon112
    {
      get{return _biographyAchieveIcon1_12;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon2_12=  ReadString("biographyAchieveIcon2_12");
    public             static ni.utils.str.Str BiographyAchieveIcon212
    {
      get{return _biographyAchieveIcon2_12;}
    }

    static readonly int _biographyFriends13=     ReadInt("biographyFriends13");
    public             static int BiographyFriends13
    {
      get{return _biographyFriends13;}
    }
    static readonly int _biographyFollowers13=   ReadInt("biographyFollowers13");
    public             static int BiographyFollowers13
    {
      get{return _biographyFollowers13;}
    }
    static readonly int _biographyGroups13=        ReadInt("biographyGroups13");
    public             static int BiographyGroups13
    {
      get{return _biographyGroups13;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon0_13=  ReadString("biographyAchieveIcon0_13");
    public             static ni.utils.str.Str BiographyAchieveIcon013
    {
      get{return _biographyAchieveIcon0_13;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon1_13=  ReadString("biographyAchieveIcon1_13");
    public             static ni.utils.str.Str BiographyAchieveIcon113
    {
      get{return _biographyAchieveIcon1_13;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon2_13=  ReadString("biographyAchieveIcon2_13");
    public             static ni.utils.str.Str BiographyAchieveIcon213
    {
      get{return _biographyAchieveIcon2_13;}
    }

    /// <summary>
    /// N = 14 block, laid out like the others: three ints, then three icon strings.
    /// </summary>
    static readonly int _biographyFriends14=     ReadInt("biographyFriends14");
    public             static int BiographyFriends14
    {
      get{return _biographyFriends14;}
    }
    static readonly int _biographyFollowers14=   ReadInt("biographyFollowers14");
    public             static int BiographyFollowers14
    {
      get{return _biographyFollowers14;}
    }
    static readonly int _biographyGroups14=        ReadInt("biographyGroups14");
    public             static int BiographyGroups14
    {
      get{return _biographyGroups14;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon0_14=  ReadString("biographyAchieveIcon0_14");
    public             static ni.utils.str.Str BiographyAchieveIcon014
    {
      get{return _biographyAchieveIcon0_14;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon1_14=  ReadString("biographyAchieveIcon1_14");
    public             static ni.utils.str.Str BiographyAchieveIcon114
    {
      get{return _biographyAchieveIcon1_14;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon2_14=  ReadString("biographyAchieveIcon2_14");
    public             static ni.utils.str.Str BiographyAchieveIcon214
    {
      get{return _biographyAchieveIcon2_14;}
    }

    static readonly int _biographyFriends15=     ReadInt("biographyFriends15");
    public             static int BiographyFriends15
    {
      get{return _biographyFriends15;}
    }
    static readonly int _biographyFollowers15=   ReadInt("biographyFollowers15");
    public             static int BiographyFollowers15
    {
      get{return _biographyFollowers15;}
    }
    static readonly int _biographyGroups15=        ReadInt("biographyGroups15");
    public             static int BiographyGroups15
    {
      get{return _biographyGroups15;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon0_15=  ReadString("biographyAchieveIcon0_15");
    public             static ni.utils.str.Str BiographyAchieveIcon015
    {
      get{return _biographyAchieveIcon0_15;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon1_15=  ReadString("biographyAchieveIcon1_15");
    public             static ni.utils.str.Str BiographyAchieveIcon115
    {
      get{return _biographyAchieveIcon1_15;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon2_15=  ReadString("biographyAchieveIcon2_15");
    public             static ni.utils.str.Str BiographyAchieveIcon215
    {
      get{return _biographyAchieveIcon2_15;}
    }

    /// <summary>
    /// The N = 16 block is the last one. Supporting N = 17 would need six new fields and getters,
    /// plus six set calls in the static constructor for name lookups to see them.
    /// </summary>
    static readonly int _biographyFriends16=     ReadInt("biographyFriends16");
    public             static int BiographyFriends16
    {
      get{return _biographyFriends16;}
    }
    static readonly int _biographyFollowers16=   ReadInt("biographyFollowers16");
    public             static int BiographyFollowers16
    {
      get{return _biographyFollowers16;}
    }
    static readonly int _biographyGroups16=        ReadInt("biographyGroups16");
    public             static int BiographyGroups16
    {
      get{return _biographyGroups16;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon0_16=  ReadString("biographyAchieveIcon0_16");
    public             static ni.utils.str.Str BiographyAchieveIcon016
    {
      get{return _biographyAchieveIcon0_16;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon1_16=  ReadString("biographyAchieveIcon1_16");
    public             static ni.utils.str.Str BiographyAchieveIcon116
    {
      get{return _biographyAchieveIcon1_16;}
    }
    static readonly ni.utils.str.Str _biographyAchieveIcon2_16=  ReadString("biographyAchieveIcon2_16");
    public             static ni.utils.str.Str BiographyAchieveIcon216
    {
      get{return _biographyAchieveIcon2_16;}
    }

    /// <summary>
    /// Runs once, after every static field initializer above has finished, so each field already
    /// holds its loaded value and the four maps exist but are empty. Because an explicit static
    /// constructor is present, the runtime runs type initialization when a member is first used. If
    /// any initializer or this body throws, later accesses raise TypeInitializationException.
    /// </summary>
    static GameConfig()
    {
      // Each call pairs a freshly created Str key with a field value that was already read. The
      // key text has to match the string passed to that field's Read helper. The Lookup ByName
      // methods rebuild the key from the caller's text, so a mismatch here would leave the
      // property and the name lookup disagreeing.
      _intHashMap.set(ni.utils.str.Str.create("levelInfoPopupUpdateTime"), _levelInfoPopupUpdateTime);
      // Null strings from missing keys are stored too. LookupString can therefore return null for
      // a key the config file lacked.
      _strHashMap.set(ni.utils.str.Str.create("WorkerMAName"), _WorkerMAName);
      _intHashMap.set(ni.utils.str.Str.create("boosterVerticalProgressbarTime"), _boosterVerticalProgressbarTime);
      _floatHashMap.set(ni.utils.str.Str.create("CraneSpeed"), _CraneSpeed);
      _intHashMap.set(ni.utils.str.Str.create("NewbieMode3StarsExtraTime"), _NewbieMode3StarsExtraTime);
      _floatHashMap.set(ni.utils.str.Str.create("achieveTooltipOffsetY"), _achieveTooltipOffsetY);
      _floatHashMap.set(ni.utils.str.Str.create("booster_boat_runspeed"), _booster_boat_runspeed);
      _floatHashMap.set(ni.utils.str.Str.create("ShopItem11_Coeff"), _ShopItem11_Coeff);
      _strHashMap.set(ni.utils.str.Str.create("chainsawResult"), _chainsawResult);
      _floatHashMap.set(ni.utils.str.Str.create("ShopItem2_Coeff"), _ShopItem2_Coeff);
      _intHashMap.set(ni.utils.str.Str.create("ShopItemsOnPage"), _ShopItemsOnPage);
      _intHashMap.set(ni.utils.str.Str.create("ShopAvailableFromLevel"), _ShopAvailableFromLevel);
      _floatHashMap.set(ni.utils.str.Str.create("helicopterRunEngineTime"), _helicopterRunEngineTime);
      _strHashMap.set(ni.utils.str.Str.create("lightningtrapCost"), _lightningtrapCost);
      _floatHashMap.set(ni.utils.str.Str.create("ShopItem7_Coeff"), _ShopItem7_Coeff);
      _intHashMap.set(ni.utils.str.Str.create("timeToShowAchieveFoundPopup"), _timeToShowAchieveFoundPopup);
      _intHashMap.set(ni.utils.str.Str.create("boosterWorkerAddTime"), _boosterWorkerAddTime);
      _intHashMap.set(ni.utils.str.Str.create("living_area"), _living_area);
      // The only set call on _boolHashMap.
      _boolHashMap.set(ni.utils.str.Str.create("ShowLevelGuides"), _ShowLevelGuides);
      _strHashMap.set(ni.utils.str.Str.create("watercanonResult"), _watercanonResult);
      _intHashMap.set(ni.utils.str.Str.create("place_audience"), _place_audience);
      _intHashMap.set(ni.utils.str.Str.create("booster_worker_add"), _booster_worker_add);
      _intHashMap.set(ni.utils.str.Str.create("stage_fame"), _stage_fame);
      _strHashMap.set(ni.utils.str.Str.create("chainsawCost"), _chainsawCost);
      _strHashMap.set(ni.utils.str.Str.create("lightningtrapResult"), _lightningtrapResult);
      _floatHashMap.set(ni.utils.str.Str.create("helicopterLandingDistance"), _helicopterLandingDistance);
      // Registered under its key like the property-backed values. Being exposed as a method does
      // not change its map entry.
      _intHashMap.set(ni.utils.str.Str.create("ShopNumberOfTabs"), _ShopNumberOfTabs);
      _floatHashMap.set(ni.utils.str.Str.create("ShopItem0_Coeff"), _ShopItem0_Coeff);
      _intHashMap.set(ni.utils.str.Str.create("boosterRunspeedTime"), _boosterRunspeedTime);
      _floatHashMap.set(ni.utils.str.Str.create("booster_worker_jobspeed"), _booster_worker_jobspeed);
      _floatHashMap.set(ni.utils.str.Str.create("KangarooSpeed"), _KangarooSpeed);
      _floatHashMap.set(ni.utils.str.Str.create("ShopItem5_Coeff"), _ShopItem5_Coeff);
      _intHashMap.set(ni.utils.str.Str.create("biographyGroups5"), _biographyGroups5);
      _intHashMap.set(ni.utils.str.Str.create("LevelCompletedEventDelay"), _LevelCompletedEventDelay);
      _floatHashMap.set(ni.utils.str.Str.create("PlaneSpeed"), _PlaneSpeed);
      _intHashMap.set(ni.utils.str.Str.create("temple_zeus"), _temple_zeus);
      _intHashMap.set(ni.utils.str.Str.create("boosterWorkerRunspeedTime"), _boosterWorkerRunspeedTime);
      _floatHashMap.set(ni.utils.str.Str.create("BearSpeed"), _BearSpeed);
      _floatHashMap.set(ni.utils.str.Str.create("CatSpeed"), _CatSpeed);
      _floatHashMap.set(ni.utils.str.Str.create("GoodDogSpeed"), _GoodDogSpeed);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon1_7"), _biographyAchieveIcon1_7);
      _strHashMap.set(ni.utils.str.Str.create("boosterStoneAmuletVariable"), _boosterStoneAmuletVariable);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon1_6"), _biographyAchieveIcon1_6);
      _floatHashMap.set(ni.utils.str.Str.create("booster_jobspeed"), _booster_jobspeed);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon1_5"), _biographyAchieveIcon1_5);
      _floatHashMap.set(ni.utils.str.Str.create("helicopterAltitude"), _helicopterAltitude);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon1_4"), _biographyAchieveIcon1_4);
      _floatHashMap.set(ni.utils.str.Str.create("booster_boat_jobspeed"), _booster_boat_jobspeed);
      _intHashMap.set(ni.utils.str.Str.create("protective_column2"), _protective_column2);
      _intHashMap.set(ni.utils.str.Str.create("biographyGroups6"), _biographyGroups6);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon1_3"), _biographyAchieveIcon1_3);
      _strHashMap.set(ni.utils.str.Str.create("watercanonCost"), _watercanonCost);
      _floatHashMap.set(ni.utils.str.Str.create("PandaSpeed"), _PandaSpeed);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon1_2"), _biographyAchieveIcon1_2);
      _floatHashMap.set(ni.utils.str.Str.create("booster_runspeed"), _booster_runspeed);
      _intHashMap.set(ni.utils.str.Str.create("fbiFile4AllowedFromLevel"), _fbiFile4AllowedFromLevel);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon1_1"), _biographyAchieveIcon1_1);
      _floatHashMap.set(ni.utils.str.Str.create("CharacterSpeed"), _CharacterSpeed);
      _intHashMap.set(ni.utils.str.Str.create("protective_column1"), _protective_column1);
      _floatHashMap.set(ni.utils.str.Str.create("BoatSpeed"), _BoatSpeed);
      _floatHashMap.set(ni.utils.str.Str.create("helicopterTakeOffTime"), _helicopterTakeOffTime);
      _floatHashMap.set(ni.utils.str.Str.create("DogSpeed"), _DogSpeed);
      _intHashMap.set(ni.utils.str.Str.create("fbiFile1AllowedFromLevel"), _fbiFile1AllowedFromLevel);
      _intHashMap.set(ni.utils.str.Str.create("biographyGroups7"), _biographyGroups7);
      _intHashMap.set(ni.utils.str.Str.create("fbiFile6AllowedFromLevel"), _fbiFile6AllowedFromLevel);
      _intHashMap.set(ni.utils.str.Str.create("book_ancestors"), _book_ancestors);
      _floatHashMap.set(ni.utils.str.Str.create("ShopItem6_Coeff"), _ShopItem6_Coeff);
      _intHashMap.set(ni.utils.str.Str.create("boosterWoodAmuletIncValue"), _boosterWoodAmuletIncValue);
      _floatHashMap.set(ni.utils.str.Str.create("MedicSpeed"), _MedicSpeed);
      _floatHashMap.set(ni.utils.str.Str.create("ShopItem9_Coeff"), _ShopItem9_Coeff);
      _intHashMap.set(ni.utils.str.Str.create("boosterStoneAmuletIncValue"), _boosterStoneAmuletIncValue);
      _intHashMap.set(ni.utils.str.Str.create("rising_stairs"), _rising_stairs);
      _intHashMap.set(ni.utils.str.Str.create("TimeoutBuildingIncome"), _TimeoutBuildingIncome);
      _intHashMap.set(ni.utils.str.Str.create("biographyGroups3"), _biographyGroups3);
      _intHashMap.set(ni.utils.str.Str.create("fbiFilesMinIndex"), _fbiFilesMinIndex);
      _floatHashMap.set(ni.utils.str.Str.create("levelInfoPopupOffsetY"), _levelInfoPopupOffsetY);
      _intHashMap.set(ni.utils.str.Str.create("heras_garden"), _heras_garden);
      _floatHashMap.set(ni.utils.str.Str.create("WorkerSpeed"), _WorkerSpeed);
      _floatHashMap.set(ni.utils.str.Str.create("ShopItem4_Coeff"), _ShopItem4_Coeff);
      _floatHashMap.set(ni.utils.str.Str.create("booster_helicopter_jobspeed"), _booster_helicopter_jobspeed);
      _intHashMap.set(ni.utils.str.Str.create("mapInfoPopupHideTimeout"), _mapInfoPopupHideTimeout);
      _intHashMap.set(ni.utils.str.Str.create("boosterWorkerJobspeedTime"), _boosterWorkerJobspeedTime);
      _floatHashMap.set(ni.utils.str.Str.create("booster_productionspeed"), _booster_productionspeed);
      _intHashMap.set(ni.utils.str.Str.create("maxWorkerIconsToShow"), _maxWorkerIconsToShow);
      _floatHashMap.set(ni.utils.str.Str.create("AgentSpeed"), _AgentSpeed);
      _intHashMap.set(ni.utils.str.Str.create("fbiFile5AllowedFromLevel"), _fbiFile5AllowedFromLevel);
      _intHashMap.set(ni.utils.str.Str.create("idol_zeus"), _idol_zeus);
      _intHashMap.set(ni.utils.str.Str.create("fbiFile2AllowedFromLevel"), _fbiFile2AllowedFromLevel);
      _intHashMap.set(ni.utils.str.Str.create("EvidenceAvailableFromLevel"), _EvidenceAvailableFromLevel);
      _floatHashMap.set(ni.utils.str.Str.create("booster_vehicle_jobspeed"), _booster_vehicle_jobspeed);
      _intHashMap.set(ni.utils.str.Str.create("fbiFilesMaxIndex"), _fbiFilesMaxIndex);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon0_6"), _biographyAchieveIcon0_6);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon0_7"), _biographyAchieveIcon0_7);
      _floatHashMap.set(ni.utils.str.Str.create("HelicopterSpeed"), _HelicopterSpeed);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon0_4"), _biographyAchieveIcon0_4);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon0_5"), _biographyAchieveIcon0_5);
      // Registered in _intHashMap, so LookupIntByName("CriminalTagsAmount") matches
      // CriminalTagsAmount().
      _intHashMap.set(ni.utils.str.Str.create("CriminalTagsAmount"), _CriminalTagsAmount);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon0_2"), _biographyAchieveIcon0_2);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon0_3"), _biographyAchieveIcon0_3);
      _intHashMap.set(ni.utils.str.Str.create("biographyFriends1"), _biographyFriends1);
      _intHashMap.set(ni.utils.str.Str.create("personBiographyMinIndex"), _personBiographyMinIndex);
      _floatHashMap.set(ni.utils.str.Str.create("booster_helicopter_runspeed"), _booster_helicopter_runspeed);
      _intHashMap.set(ni.utils.str.Str.create("biographyFriends2"), _biographyFriends2);
      _intHashMap.set(ni.utils.str.Str.create("personBiographyMaxIndex"), _personBiographyMaxIndex);
      _intHashMap.set(ni.utils.str.Str.create("biographyFriends3"), _biographyFriends3);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon0_1"), _biographyAchieveIcon0_1);
      _intHashMap.set(ni.utils.str.Str.create("fbiFile7AllowedFromLevel"), _fbiFile7AllowedFromLevel);
      _intHashMap.set(ni.utils.str.Str.create("biographyFriends4"), _biographyFriends4);
      _intHashMap.set(ni.utils.str.Str.create("boosterProduceTime"), _boosterProduceTime);
      _floatHashMap.set(ni.utils.str.Str.create("ShopItem8_Coeff"), _ShopItem8_Coeff);
      _intHashMap.set(ni.utils.str.Str.create("biographyFriends5"), _biographyFriends5);
      _intHashMap.set(ni.utils.str.Str.create("buyWorkerTime"), _buyWorkerTime);
      _intHashMap.set(ni.utils.str.Str.create("EvidencesAmount"), _EvidencesAmount);
      _intHashMap.set(ni.utils.str.Str.create("biographyFriends6"), _biographyFriends6);
      _intHashMap.set(ni.utils.str.Str.create("menuButtonInfoPopupHideTimeout"), _menuButtonInfoPopupHideTimeout);
      _intHashMap.set(ni.utils.str.Str.create("biographyFriends7"), _biographyFriends7);
      _floatHashMap.set(ni.utils.str.Str.create("BulldozerSpeed"), _BulldozerSpeed);
      _strHashMap.set(ni.utils.str.Str.create("dosimeterResult"), _dosimeterResult);
      _intHashMap.set(ni.utils.str.Str.create("boosterInfoPopupLifetime"), _boosterInfoPopupLifetime);
      _intHashMap.set(ni.utils.str.Str.create("biographyGroups2"), _biographyGroups2);
      _intHashMap.set(ni.utils.str.Str.create("boosterStoneTime"), _boosterStoneTime);
      _intHashMap.set(ni.utils.str.Str.create("idol_power"), _idol_power);
      _floatHashMap.set(ni.utils.str.Str.create("TrainSpeed"), _TrainSpeed);
      _strHashMap.set(ni.utils.str.Str.create("chainsawTargetRoles"), _chainsawTargetRoles);
      _intHashMap.set(ni.utils.str.Str.create("biographyGroups4"), _biographyGroups4);
      _floatHashMap.set(ni.utils.str.Str.create("PolicemanSpeed"), _PolicemanSpeed);
      _strHashMap.set(ni.utils.str.Str.create("dosimeterCost"), _dosimeterCost);
      _intHashMap.set(ni.utils.str.Str.create("biographyFollowers2"), _biographyFollowers2);
      _floatHashMap.set(ni.utils.str.Str.create("LiftCabineSpeed"), _LiftCabineSpeed);
      _intHashMap.set(ni.utils.str.Str.create("levelInfoPopupShowTimeout"), _levelInfoPopupShowTimeout);
      _intHashMap.set(ni.utils.str.Str.create("biographyFollowers3"), _biographyFollowers3);
      _intHashMap.set(ni.utils.str.Str.create("boosterGatherTime"), _boosterGatherTime);
      _floatHashMap.set(ni.utils.str.Str.create("ShopItem3_Coeff"), _ShopItem3_Coeff);
      _floatHashMap.set(ni.utils.str.Str.create("helicopterLandingTime"), _helicopterLandingTime);
      _intHashMap.set(ni.utils.str.Str.create("biographyGroups1"), _biographyGroups1);
      _floatHashMap.set(ni.utils.str.Str.create("FiremanSpeed"), _FiremanSpeed);
      _intHashMap.set(ni.utils.str.Str.create("boosterWoodTime"), _boosterWoodTime);
      _intHashMap.set(ni.utils.str.Str.create("biographyFollowers1"), _biographyFollowers1);
      _intHashMap.set(ni.utils.str.Str.create("biographyFollowers6"), _biographyFollowers6);
      _intHashMap.set(ni.utils.str.Str.create("menuButtonInfoPopupShowTimeout"), _menuButtonInfoPopupShowTimeout);
      _intHashMap.set(ni.utils.str.Str.create("biographyFollowers7"), _biographyFollowers7);
      _intHashMap.set(ni.utils.str.Str.create("boosterProductionspeedTime"), _boosterProductionspeedTime);
      _floatHashMap.set(ni.utils.str.Str.create("booster_vehicle_runspeed"), _booster_vehicle_runspeed);
      _intHashMap.set(ni.utils.str.Str.create("biographyFollowers4"), _biographyFollowers4);
      _strHashMap.set(ni.utils.str.Str.create("boosterWoodAmuletVariable"), _boosterWoodAmuletVariable);
      _intHashMap.set(ni.utils.str.Str.create("fbiFile3AllowedFromLevel"), _fbiFile3AllowedFromLevel);
      _intHashMap.set(ni.utils.str.Str.create("biographyFollowers5"), _biographyFollowers5);
      _floatHashMap.set(ni.utils.str.Str.create("ShopItem1_Coeff"), _ShopItem1_Coeff);
      _floatHashMap.set(ni.utils.str.Str.create("booster_worker_runspeed"), _booster_worker_runspeed);
      _floatHashMap.set(ni.utils.str.Str.create("helicopterStopEngineTime"), _helicopterStopEngineTime);
      _intHashMap.set(ni.utils.str.Str.create("boostersCount"), _boostersCount);
      _intHashMap.set(ni.utils.str.Str.create("boosterJobspeedTime"), _boosterJobspeedTime);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon2_4"), _biographyAchieveIcon2_4);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon2_5"), _biographyAchieveIcon2_5);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon2_6"), _biographyAchieveIcon2_6);
      _intHashMap.set(ni.utils.str.Str.create("levelInfoPopupHideTimeout"), _levelInfoPopupHideTimeout);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon2_7"), _biographyAchieveIcon2_7);
      _intHashMap.set(ni.utils.str.Str.create("fire_eternity"), _fire_eternity);
      _intHashMap.set(ni.utils.str.Str.create("WorkerIdleTimeAfterJob"), _WorkerIdleTimeAfterJob);
      // mapInfoPopupOffsetY goes into _intHashMap, matching the int type it was read with.
      _intHashMap.set(ni.utils.str.Str.create("mapInfoPopupOffsetY"), _mapInfoPopupOffsetY);
      _intHashMap.set(ni.utils.str.Str.create("mapInfoPopupShowTimeout"), _mapInfoPopupShowTimeout);
      _strHashMap.set(ni.utils.str.Str.create("comment"), _comment);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon2_1"), _biographyAchieveIcon2_1);
      _floatHashMap.set(ni.utils.str.Str.create("ShopItem10_Coeff"), _ShopItem10_Coeff);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon2_2"), _biographyAchieveIcon2_2);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon2_3"), _biographyAchieveIcon2_3);

      // Biography entries for N = 8 to 16 are registered in blocks of six per N: the three int
      // keys, then the three icon string keys.
      _intHashMap.set(ni.utils.str.Str.create("biographyFriends8"), _biographyFriends8);
      _intHashMap.set(ni.utils.str.Str.create("biographyFollowers8"), _biographyFollowers8);
      _intHashMap.set(ni.utils.str.Str.create("biographyGroups8"), _biographyGroups8);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon0_8"), _biographyAchieveIcon0_8);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon1_8"), _biographyAchieveIcon1_8);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon2_8"), _biographyAchieveIcon2_8);

      _intHashMap.set(ni.utils.str.Str.create("biographyFriends9"), _biographyFriends9);
      _intHashMap.set(ni.utils.str.Str.create("biographyFollowers9"), _biographyFollowers9);
      _intHashMap.set(ni.utils.str.Str.create("biographyGroups9"), _biographyGroups9);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon0_9"), _biographyAchieveIcon0_9);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon1_9"), _biographyAchieveIcon1_9);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon2_9"), _biographyAchieveIcon2_9);

      _intHashMap.set(ni.utils.str.Str.create("biographyFriends10"), _biographyFriends10);
      _intHashMap.set(ni.utils.str.Str.create("biographyFollowers10"), _biographyFollowers10);
      _intHashMap.set(ni.utils.str.Str.create("biographyGroups10"), _biographyGroups10);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon0_10"), _biographyAchieveIcon0_10);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon1_10"), _biographyAchieveIcon1_10);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon2_10"), _biographyAchieveIcon2_10);

      _intHashMap.set(ni.utils.str.Str.create("biographyFriends11"), _biographyFriends11);
      _intHashMap.set(ni.utils.str.Str.create("biographyFollowers11"), _biographyFollowers11);
      _intHashMap.set(ni.utils.str.Str.create("biographyGroups11"), _biographyGroups11);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon0_11"), _biographyAchieveIcon0_11);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon1_11"), _biographyAchieveIcon1_11);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon2_11"), _biographyAchieveIcon2_11);

      _intHashMap.set(ni.utils.str.Str.create("biographyFriends12"), _biographyFriends12);
      _intHashMap.set(ni.utils.str.Str.create("biographyFollowers12"), _biographyFollowers12);
      _intHashMap.set(ni.utils.str.Str.create("biographyGroups12"), _biographyGroups12);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon0_12"), _biographyAchieveIcon0_12);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon1_12"), _biographyAchieveIcon1_12);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon2_12"), _biographyAchieveIcon2_12);

      _intHashMap.set(ni.utils.str.Str.create("biographyFriends13"), _biographyFriends13);
      _intHashMap.set(ni.utils.str.Str.create("biographyFollowers13"), _biographyFollowers13);
      _intHashMap.set(ni.utils.str.Str.create("biographyGroups13"), _biographyGroups13);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon0_13"), _biographyAchieveIcon0_13);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon1_13"), _biographyAchieveIcon1_13);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon2_13"), _biographyAchieveIcon2_13);

      _intHashMap.set(ni.utils.str.Str.create("biographyFriends14"), _biographyFriends14);
      _intHashMap.set(ni.utils.str.Str.create("biographyFollowers14"), _biographyFollowers14);
      _intHashMap.set(ni.utils.str.Str.create("biographyGroups14"), _biographyGroups14);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon0_14"), _biographyAchieveIcon0_14);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon1_14"), _biographyAchieveIcon1_14);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon2_14"), _biographyAchieveIcon2_14);

      _intHashMap.set(ni.utils.str.Str.create("biographyFriends15"), _biographyFriends15);
      _intHashMap.set(ni.utils.str.Str.create("biographyFollowers15"), _biographyFollowers15);
      _intHashMap.set(ni.utils.str.Str.create("biographyGroups15"), _biographyGroups15);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon0_15"), _biographyAchieveIcon0_15);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon1_15"), _biographyAchieveIcon1_15);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon2_15"), _biographyAchieveIcon2_15);

      _intHashMap.set(ni.utils.str.Str.create("biographyFriends16"), _biographyFriends16);
      _intHashMap.set(ni.utils.str.Str.create("biographyFollowers16"), _biographyFollowers16);
      _intHashMap.set(ni.utils.str.Str.create("biographyGroups16"), _biographyGroups16);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon0_16"), _biographyAchieveIcon0_16);
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon1_16"), _biographyAchieveIcon1_16);
      // The last registration. After this, the shown code makes no further set calls, so the maps
      // keep the startup values.
      _strHashMap.set(ni.utils.str.Str.create("biographyAchieveIcon2_16"), _biographyAchieveIcon2_16);
    }

    //---------------------------------------------------------------------
    private static int ReadInt(string cb)
    {
      // Fetches the node named cb from the parsed config. cb is the plain key text, for example
      // ShopItemsOnPage.
      ni.utils.json.JSONNode cc=json.getJSONNode(cb);
      // A missing node and a node without a Value both give 0, so absent keys never reach
      // TryParse. The caller cannot tell an absent key from one whose text parses to 0.
      if(cc == null || cc.Value == null) return 0;

      int ct;
      // The bool result of TryParse is not looked at. ct is returned with whatever value TryParse
      // assigned to the out parameter.
      NIMathUtils.TryParse(cc.Value,out ct);

      return ct;
    }
    
    private static float ReadFloat(string cb)
    {
      // Same steps as ReadInt, producing a float.
      ni.utils.json.JSONNode cc=json.getJSONNode(cb);
      // Returns the int literal 0, which becomes 0f, for a missing node or a null Value.
      if(cc == null || cc.Value == null) return 0;

      float ct;
      // The float overload of NIMathUtils.TryParse is chosen by the type of ct. As in ReadInt, the
      // success flag is not checked.
      NIMathUtils.TryParse(cc.Value,out ct);

      return ct;
    }
    
    private static bool ReadBool(string cb)
    {
      // An absent key or a null Value gives false.
      ni.utils.json.JSONNode cc=json.getJSONNode(cb);
      if(cc == null || cc.Value == null) return false;

      // Lowercasing runs only after the null check, so ToLower never sees null. Boolean.Parse
      // accepts true or false, ignoring case and surrounding whitespace, and throws
      // FormatException for anything else. Inside a field initializer, that exception surfaces as
      // TypeInitializationException.
      return Boolean.Parse(cc.Value.ToLower());
    }
    
    private static ni.utils.str.Str ReadString(string cb)
    {
      // Looks up the node the same way as the numeric readers.
      ni.utils.json.JSONNode cc=json.getJSONNode(cb);
      // Returns null rather than an empty Str for a missing key or a null Value.
      if(cc == null || cc.Value == null) return null;

      // Wraps the node text in a new Str, with no trimming or parsing.
      return ni.utils.str.Str.create(cc.Value);
    } 
    /// <summary>
    /// For callers holding a plain string. It builds a new Str from cb on every call and defers to
    /// LookupInt. A call with ShopItemsOnPage finds the constructor's entry only if KeyValueMap
    /// treats two Str built from the same text as the same key.
    /// </summary>
    public static int LookupIntByName(string cb)
    {
      return LookupInt(ni.utils.str.Str.create(cb));
    }
    /// <summary>
    /// Searches only _intHashMap. Float, bool and string keys live in the other maps and are not
    /// searched here. Results reflect the values captured at type initialization; the file is never
    /// reread.
    /// </summary>
    public static int LookupInt(ni.utils.str.Str cb)
    {
      // No fallback is applied here. For an unregistered key, the result is whatever
      // KeyValueMap.get returns.
      return _intHashMap.get(cb);
    }
    /// <summary>
    /// Float counterpart of LookupIntByName; it creates a Str from cb and passes it to LookupFloat.
    /// </summary>
    public static float LookupFloatByName(string cb)
    {
      return LookupFloat(ni.utils.str.Str.create(cb));
    }
    /// <summary>
    /// Searches only _floatHashMap. An int key such as mapInfoPopupOffsetY is not there even though
    /// other OffsetY keys are.
    /// </summary>
    public static float LookupFloat(ni.utils.str.Str cb)
    {
      return _floatHashMap.get(cb);
    }
    /// <summary>
    /// Builds a Str from cb and passes it to LookupBool. ShowLevelGuides is the only key the
    /// constructor put in that map.
    /// </summary>
    public static bool LookupBoolByName(string cb)
    {
      return LookupBool(ni.utils.str.Str.create(cb));
    }
    /// <summary>
    /// Reads _boolHashMap, which holds a single registered entry.
    /// </summary>
    public static bool LookupBool(ni.utils.str.Str cb)
    {
      return _boolHashMap.get(cb);
    }
    /// <summary>
    /// String counterpart of the ByName helpers; it wraps cb in a new Str before searching.
    /// </summary>
    public static ni.utils.str.Str LookupStringByName(string cb)
    {
      return LookupString(ni.utils.str.Str.create(cb));
    }
    /// <summary>
    /// Searches only _strHashMap. This includes the cost, result, icon, amulet variable, target
    /// role and comment keys.
    /// </summary>
    public static ni.utils.str.Str LookupString(ni.utils.str.Str cb)
    {
      // May return null for a registered key whose config entry was missing, because ReadString
      // stored null for it.
      return _strHashMap.get(cb);
    }
  }
}
