using System.Collections;
using System.Collections.Generic;
using Collections;
using ni.game.gameresources;
using ni.game.logic;
using ni.serialization;
using ni.utils.str;
using Tweening;

namespace ni.core
{
    /// <summary>
    ///     The game's data. Config/dataModel holds its resources ("resources", and "resourcesOrder": the names in the order
    ///     the panels show them), the files of its object descriptors ("descriptors") and its craft recipes ("crafts").
    ///     Each level has Data/Levels/levelNNN_data: its start data ("start", as LevelData reads it), its triggers
    ///     ("triggers", as Trigger reads one) and its strings ("strings"). The scenarios of a scene are in
    ///     Data/Scenarios/&lt;scene name&gt; ("scenarios").
    /// </summary>
    public class DataModel
    {
        private static readonly Str str_ConfigDataModel = Str.create("Config/dataModel");
        private const string SCENARIOS_FOLDER = "Data/Scenarios/";
        private const int DEFAULT_THREE_STARS_LEVEL_TIME = 60;

        private readonly List<GameResource> myResources = new List<GameResource>();
        private readonly List<Str> myResourcesOrder = new List<Str>();
        private readonly Dictionary<GameObjectDescriptor, string> myDescriptorFiles = new Dictionary<GameObjectDescriptor, string>();
        private readonly Dictionary<int, JsonSerializer> myLevelFiles = new Dictionary<int, JsonSerializer>();
        private readonly Dictionary<int, LevelData> myLevelData = new Dictionary<int, LevelData>();

        /// <summary>Reads the game's data: the resources make their logic variables, the descriptors and recipes are registered.</summary>
        public virtual void loadFromFiles()
        {
            JsonSerializer json = JsonSerializer.createFromTextFile(str_ConfigDataModel);
            GameObjectDescriptorManager descriptorManager = GameContext.gameObjectDescriptorManager;

            JsonSerializer.Array resources = json.getArray("resources");
            for (int i = 0; resources != null && i < resources.size(); i++)
            {
                GameResource resource = new GameResource();
                resource.unSerialize(resources.getItem(i));
                myResources.Add(resource);
            }

            JsonSerializer.Array order = json.getArray("resourcesOrder");
            for (int i = 0; order != null && i < order.size(); i++)
            {
                myResourcesOrder.Add(Str.create((string)order.getNode(i)));
            }

            JsonSerializer.Array descriptors = json.getArray("descriptors");
            for (int i = 0; descriptors != null && i < descriptors.size(); i++)
            {
                string file = (string)descriptors.getNode(i);
                GameObjectDescriptor descriptor = new GameObjectDescriptor();
                descriptor.unSerialize(JsonSerializer.createFromTextFile(Str.create(file)));
                descriptorManager.registerDescriptor(descriptor);
                myDescriptorFiles[descriptor] = file;
            }

            descriptorManager.resetCraftRecipes();
            JsonSerializer.Array crafts = json.getArray("crafts");
            for (int i = 0; crafts != null && i < crafts.size(); i++)
            {
                descriptorManager.registerCraftDescriptor(crafts.getItem(i));
            }

            readData();
        }

        /// <summary>(Re)reads the levels' data files, from level 1 up to the first level without one.</summary>
        public void readData()
        {
            myLevelFiles.Clear();
            for (int levelNum = 1; JsonSerializer.exists(getLevelDataPath(levelNum)); levelNum++)
            {
                myLevelFiles[levelNum] = JsonSerializer.createFromTextFile(Str.create(getLevelDataPath(levelNum)));
            }
            readStartData();
        }

        /// <summary>Makes the levels' start data afresh from the data read, undoing changes made to it meanwhile.</summary>
        public void readStartData()
        {
            myLevelData.Clear();
            foreach (KeyValuePair<int, JsonSerializer> levelFile in myLevelFiles)
            {
                JsonSerializer start = levelFile.Value.getObject("start");
                if (start != null)
                {
                    LevelData levelData = new LevelData(DEFAULT_THREE_STARS_LEVEL_TIME);
                    levelData.unSerialize(start);
                    myLevelData[levelFile.Key] = levelData;
                }
            }
        }

        public LevelData getLevelData(int levelNum)
        {
            LevelData levelData;
            return myLevelData.TryGetValue(levelNum, out levelData) ? levelData : null;
        }

        /// <summary>New triggers of the level, on the logic variables as they are now; null when it has none.</summary>
        public List<Trigger> getLevelTriggers(int levelNum)
        {
            JsonSerializer.Array array = getLevelFile(levelNum)?.getArray("triggers");
            if (array == null)
                return null;
            List<Trigger> triggers = new List<Trigger>();
            for (int i = 0; i < array.size(); i++)
            {
                Trigger trigger = new Trigger(GameContext.logicManager, true);
                trigger.unSerialize(array.getItem(i));
                triggers.Add(trigger);
            }
            return triggers;
        }

        /// <summary>The level's strings, a copy of its own; null when it has none.</summary>
        public KeyValueMap<Str, Str> getLevelStrings(int levelNum)
        {
            JsonSerializer json = getLevelFile(levelNum)?.getObject("strings");
            if (json == null)
                return null;
            KeyValueMap<Str, Str> strings = new KeyValueMap<Str, Str>();
            IEnumerator keys = json.getKeys();
            while (keys.MoveNext())
            {
                string key = (string)keys.Current;
                strings.set(Str.create(key), json.getStr(key));
            }
            return strings;
        }

        /// <summary>The scenarios of the scene named so, null when it has none.</summary>
        public JsonSerializer.Array getLevelScenarios(Str windowName)
        {
            JsonSerializer json = JsonSerializer.createFromTextFile(Str.create(SCENARIOS_FOLDER + windowName), false);
            return json == null ? null : json.getArray("scenarios");
        }

        public GameResource getResource(Str name)
        {
            for (int i = 0; i < myResources.Count; i++)
            {
                if (myResources[i].getName() == name)
                    return myResources[i];
            }
            return null;
        }

        /// <summary>The resource's place in the panels, -1 when they do not show it.</summary>
        public int getResourceOrder(Str name)
        {
            return myResourcesOrder.IndexOf(name);
        }

        public Str[] getResourcesOrder()
        {
            return myResourcesOrder.ToArray();
        }

        /// <summary>The descriptor's file, from the Assets folder, without its extension.</summary>
        public string getGameObjectDescriptorFileName(GameObjectDescriptor descriptor)
        {
            string file;
            return myDescriptorFiles.TryGetValue(descriptor, out file) ? "Resources/Common/" + file : null;
        }

        private JsonSerializer getLevelFile(int levelNum)
        {
            JsonSerializer levelFile;
            return myLevelFiles.TryGetValue(levelNum, out levelFile) ? levelFile : null;
        }

        private static string getLevelDataPath(int levelNum)
        {
            return "Data/Levels/level" + levelNum.ToString("D3") + "_data";
        }
    }
}
