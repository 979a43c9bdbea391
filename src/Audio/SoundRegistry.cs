/*
 * Loads a table of sound keys and picks a random file for a key, sometimes choosing silence
 * instead. Pick reads only the map that Load fills, so Load must run first.
 */
using System;
using System.Text;
using App;
using Collections;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

namespace Audio
{
  public class SoundRegistry
  {
    private readonly KeyValueMap<Str, SoundEntry> myMap = new KeyValueMap<Str, SoundEntry>();

    public void Load()
    {
      this.myMap.clear();
      TextFile fromFile = new TextFile("Assets/DontCommit/Resources/Common/Config/SoundsRegistry.txt");
      string text;
      // A file on disk takes precedence; otherwise the Resources asset is used, and if that is
      // missing too the registry stays empty.
      if (fromFile.FileExists())
      {
        text = fromFile.ReadAllWithEncoding((Encoding) Encoding.UTF8);
      }
      else
      {
        TextAsset textAsset = (TextAsset) Resources.Load("Common/Config/SoundsRegistry");
        if ((UnityEngine.Object) textAsset == (UnityEngine.Object) null)
          return;
        text = textAsset.text;
      }
      string[] strArray = text.Split(new string[1]
      {
        "\r\n"
      }, StringSplitOptions.None);
      // Current entry that key-less lines add files to; lines before the first keyed line go to
      // this placeholder, which is never stored.
      SoundEntry entry = new SoundEntry();
      for (int index = 0; index < strArray.Length; ++index)
      {
        string[] columns = strArray[index].Split('\t');
        // Lines with fewer than four tab-separated columns are ignored; the columns are key,
        // silence percentage, file and volume percentage.
        if (columns.Length >= 4)
        {
          string key = columns[0];
          if (string.IsNullOrEmpty(key))
          {
            entry.myFiles.Add(Str.create(columns[2]));
          }
          else
          {
            entry = new SoundEntry()
            {
              myKey = Str.create(key)
            };
            int.TryParse(columns[1], out entry.mySilenceProbability);
            float.TryParse(columns[3], out float volume);
            // Volume is a percentage, so 50 gives 0.5; a value of 0 or an unparsable value keeps
            // the default of 1.
            if ((double) volume != 0.0)
              entry.myVolume = volume / 100f;
            entry.myFiles.Add(Str.create(columns[2]));
            this.myMap.set(entry.myKey, entry);
          }
        }
      }
    }

    public SoundEntry Pick(Str key, out Str file)
    {
      file = Str.Empty;
      SoundEntry entry = this.myMap.get(key);
      if (entry != null)
      {
        int probability = NIMathUtils.randomNormal(1, 100);
        // A roll at or below the silence percentage returns null, meaning no sound. Otherwise the
        // excess picks the file: with silence 20, a roll of 57 leaves 37, and with 3 files 37 % 3
        // selects index 1.
        if (probability > entry.mySilenceProbability)
        {
          probability -= entry.mySilenceProbability;
          int index = probability % entry.myFiles.Count;
          file = entry.myFiles[index];
          return entry;
        }
      }
      // An unknown key and a silent roll both return null, with file left as Str.Empty.
      return (SoundEntry) null;
    }
  }
}
