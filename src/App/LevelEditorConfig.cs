/*
 * Keeps the level editor's settings in one JSON serializer held in a static field and stored as a
 * text file. The serializer is filled lazily: every getter and setter goes through GetSerializer,
 * which runs Load on first use. Getters return the key's node value parsed to the requested type,
 * or the caller's default when the key is missing or fails to parse. Setters add the value and,
 * unless told otherwise, write the whole document back with Save. A missing file loads as an empty
 * object, and any load failure is reported and rethrown as LoadException.
 */
using Tweening;
using ni.utils.str;
using ni.utils.math;
using ni.serialization;

namespace App
{
  // Stores the Level Editor config as JSON (levelEditorConfig.txt)
  public static class LevelEditorConfig
  {
    private static readonly Str filePath = Str.create("Assets/DontCommit/Resources/Common/Config/levelEditorConfig.txt");

    /// <summary>
    /// Null until the first Load; after that the same instance is reused, and GetSerializer tests
    /// this null to decide whether to load.
    /// </summary>
    private static JsonSerializer mySerializer;

    public static void Load() {
      GameContext.getLogger(LogLevel.core)?.log("blue", "Load level editor config: " + filePath);

      TextFile file = new TextFile(filePath.String);
      string fileText;
      // With no file, "{}" is parsed, so every getter falls back to its default value.
      if (!file.FileExists()) {
        fileText = "{}";
      } else {
        fileText = file.ReadAll().Trim();
      }

      if (mySerializer == null) {
        mySerializer = new JsonSerializer();
      }
      // Any exception in here is caught, including the LoadException thrown on failed validation.
      // It is passed to the error manager and replaced by a fresh LoadException, so callers only
      // ever see that type.
      try {
        mySerializer.unSerialize(fileText);
        if (!mySerializer.validate())
          throw new LoadException("Error while unserializing level editor config");
      } catch (System.Exception ex) {
        GameContext.errorManager.registerException(ex, "");
        throw new LoadException("Error while unserializing level editor config");
      }
    }

    /// <summary>
    /// Expects the serializer to exist already, through Load or any getter or setter. It writes
    /// every key, not just the changed ones.
    /// </summary>
    public static void Save() {
      TextFile file = new TextFile(filePath.String);
      file.WriteAll(mySerializer.serialize());
    }

    private static JsonSerializer GetSerializer() {
      if (mySerializer == null) {
        Load();
      }
      return mySerializer;
    }

    public static bool GetBool(string key, bool defaultValue = false) {
      ni.utils.json.JSONNode value = GetSerializer().getJSONNode(key);
      if (value != null) {
        // Lower-casing lets "True" parse to true. Text that is not a boolean makes bool.Parse
        // throw a FormatException instead of returning defaultValue.
        return bool.Parse(value.Value.ToLower());
      }

      return defaultValue;
    }

    /// <summary>
    /// Passing save=false lets a caller make several changes and then call Save once.
    /// </summary>
    public static void SetBool(string key, bool value, bool save=true) {
      GetSerializer().add(key, value);

      if (save) {
        Save();
      }
    }
    public static string GetString(string key, string defaultValue = "") {
      ni.utils.json.JSONNode value = GetSerializer().getJSONNode(key);
      if (value != null) {
        return value.Value;
      }

      return defaultValue;
    }

    public static void SetString(string key, string value, bool save=true) {
      GetSerializer().add(key, value);

      if (save) {
        Save();
      }
    }

    public static int GetInt(string key, int defaultValue = 0) {
      ni.utils.json.JSONNode value = GetSerializer().getJSONNode(key);
      long res;

      // The text is parsed as a long and then narrowed to int, so "42" returns 42.
      if (value == null || !NIMathUtils.TryParse(value.Value, out res)) {
        return defaultValue;
      }

      return (int)res;
    }

    public static void SetInt(string key, int value, bool save=true) {
      GetSerializer().add(key, value);

      if (save) {
        Save();
      }
    }

    /// <summary>
    /// The default is an int widened to long, so defaults outside the int range cannot be passed.
    /// </summary>
    public static long GetLong(string key, int defaultValue = 0) {
      ni.utils.json.JSONNode value = GetSerializer().getJSONNode(key);
      long res;

      if (value == null || !NIMathUtils.TryParse(value.Value, out res)) {
        return defaultValue;
      }

      return res;
    }

    public static void SetLong(string key, long value, bool save=true) {
      GetSerializer().add(key, value);

      if (save) {
        Save();
      }
    }

    public static float GetFloat(string key, float defaultValue = 0.0f) {
      ni.utils.json.JSONNode value = GetSerializer().getJSONNode(key);
      float res;

      // A missing key or unparsable text returns defaultValue, for example 0.0f.
      if (value == null || !NIMathUtils.TryParse(value.Value, out res)) {
        return defaultValue;
      }

      return res;
    }

    public static void SetFloat(string key, float value, bool save=true) {
      GetSerializer().add(key, value);

      if (save) {
        Save();
      }
    }
  }
}
