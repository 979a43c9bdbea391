using System;
using System.Collections.Generic;
using System.IO;
using App;
using Collections;
using ni.serialization;
using ni.utils.str;
using Tweening;

namespace ni.logic.profile
{
    /// <summary>
    ///     The players' profiles: the list of players with the current one, and each player's values by key.
    ///     They are kept as text files in the saves folder: one with the list, one per player.
    /// </summary>
    public class UserProfile
    {
        private const string PLAYERS_FILE = "players.txt";

        private readonly string myFolder;
        private readonly List<string> myPlayers = new List<string>();
        private int myCurrentPlayer;
        private bool myHasCurrentPlayer;
        private bool myLoaded;
        private bool myChanged;
        private JsonSerializer myData = new JsonSerializer();

        public UserProfile(string folder)
        {
            myFolder = folder;
        }

        public bool isProfileDataLoaded()
        {
            return myLoaded;
        }

        /// <summary>Reads the list of players; a broken file throws a LoadException.</summary>
        public void load()
        {
            clear();
            JsonSerializer players = read(PLAYERS_FILE);
            if (players != null)
            {
                JsonSerializer.Array names = players.getArray("players");
                for (int i = 0; i < names.size(); i++)
                {
                    myPlayers.Add(names.getItem(i).getString("name"));
                }
                myCurrentPlayer = players.getInt("current");
            }
        }

        /// <summary>Forgets all players, as if none had been made.</summary>
        public void clear()
        {
            myPlayers.Clear();
            myCurrentPlayer = 0;
            myHasCurrentPlayer = false;
            myData = new JsonSerializer();
            myLoaded = true;
        }

        public int getPlayersCount()
        {
            return myPlayers.Count;
        }

        public string getPlayerName(int index)
        {
            return myPlayers[index];
        }

        /// <summary>The index of the current player, or of the last one played when none is chosen yet.</summary>
        public int getCurrentPlayerId()
        {
            return myCurrentPlayer;
        }

        public bool hasCurrentPlayer()
        {
            return myHasCurrentPlayer;
        }

        public string getActivePlayerName()
        {
            return myHasCurrentPlayer ? myPlayers[myCurrentPlayer] : string.Empty;
        }

        public bool isPlayerNameUnique(string name)
        {
            return myPlayers.FindIndex(player => string.Equals(player, name, StringComparison.OrdinalIgnoreCase)) < 0;
        }

        /// <summary>Adds a player and makes it the current one.</summary>
        public void createPlayer(string name)
        {
            myPlayers.Add(name);
            setCurrentPlayer(myPlayers.Count - 1);
        }

        /// <summary>Reads the player's values and makes it the current player; a broken file throws a LoadException.</summary>
        public void setCurrentPlayer(int index)
        {
            myData = read(getPlayerFile(index)) ?? new JsonSerializer();
            myCurrentPlayer = index;
            myHasCurrentPlayer = true;
            myChanged = false;
            writePlayers();
            GameContext.eventRouter.fireEvent(new PlayerChangedEvent());
        }

        /// <summary>Removes the player and its values; when it was the current one, no player is current.</summary>
        public void deletePlayer(int index)
        {
            File.Delete(getPath(getPlayerFile(index)));
            myPlayers.RemoveAt(index);
            if (index == myCurrentPlayer)
            {
                myHasCurrentPlayer = false;
                myData = new JsonSerializer();
                myCurrentPlayer = 0;
            }
            else if (index < myCurrentPlayer)
            {
                myCurrentPlayer--;
            }
            writePlayers();
        }

        public bool containsKey(string key)
        {
            return myData.containsKey(key);
        }

        public int getIntValue(string key, int defaultValue = 0)
        {
            return myData.getInt(key, defaultValue);
        }

        public void putIntValue(string key, int value)
        {
            myData.add(key, value);
            myChanged = true;
        }

        public bool hasFlagValue(string key, bool defaultValue = false)
        {
            return myData.getBool(key, defaultValue);
        }

        public void putBoolValue(string key, bool value)
        {
            myData.add(key, value);
            myChanged = true;
        }

        public float getFloat(string key, float defaultValue = 0f)
        {
            return myData.getFloat(key, defaultValue);
        }

        /// <summary>A value of the given player, read from its file unless it is the current one (none yet: the default).</summary>
        public float getFloat(int playerIndex, string key, float defaultValue)
        {
            if (myHasCurrentPlayer && playerIndex == myCurrentPlayer)
            {
                return getFloat(key, defaultValue);
            }
            JsonSerializer data = playerIndex < myPlayers.Count ? read(getPlayerFile(playerIndex)) : null;
            return data == null ? defaultValue : data.getFloat(key, defaultValue);
        }

        public void setFloat(string key, float value)
        {
            myData.add(key, value);
            myChanged = true;
        }

        public Str getStringValue(string key)
        {
            return myData.getStr(key);
        }

        public void putStringValue(string key, string value)
        {
            myData.add(key, value);
            myChanged = true;
        }

        public JsonSerializer getPropertyAsJsonSerializer(string key)
        {
            return myData.getObject(key);
        }

        public void _sys_setProperty(string key, JsonSerializer value)
        {
            myData.addObject(key, value);
            myChanged = true;
        }

        /// <summary>
        ///     Lets the GameSavingEvent listeners put in their data, then writes the current player's values
        ///     when they changed since the last writing, or always when forced.
        /// </summary>
        public void save(bool force)
        {
            if (!myHasCurrentPlayer)
            {
                return;
            }
            GameContext.eventRouter.fireEvent(new GameSavingEvent());
            if (myChanged || force)
            {
                new TextFile(getPath(getPlayerFile(myCurrentPlayer))).WriteAll(myData.serialize());
                myChanged = false;
            }
        }

        private void writePlayers()
        {
            JsonSerializer players = new JsonSerializer();
            players.add("current", myCurrentPlayer);
            JsonSerializer.Array names = players.addArray("players");
            foreach (string name in myPlayers)
            {
                names.addItem().add("name", name);
            }
            new TextFile(getPath(PLAYERS_FILE)).WriteAll(players.serialize());
        }

        private string getPlayerFile(int index)
        {
            return "player_" + myPlayers[index] + ".txt";
        }

        private string getPath(string file)
        {
            return Path.Combine(myFolder, file);
        }

        /// <summary>The file's values, null when there is no such file.</summary>
        private JsonSerializer read(string file)
        {
            TextFile textFile = new TextFile(getPath(file));
            if (!textFile.FileExists())
            {
                return null;
            }
            try
            {
                return JsonSerializer.createFromText(textFile.ReadAll()) ?? new JsonSerializer();
            }
            catch (Exception e)
            {
                throw new LoadException("Cannot read the profile file " + file, e);
            }
        }
    }
}
