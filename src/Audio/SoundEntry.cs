/*
 * Data for one sound key: percent chance of silence, candidate files, and a volume multiplier that
 * defaults to 1.
 */
using System.Collections.Generic;
using ni.serialization;
using ni.utils.str;

namespace Audio
{
  public class SoundEntry
  {
    public Str myKey = (Str) null;
    public int mySilenceProbability;
    public List<Str> myFiles = new List<Str>();
    public float myVolume = 1f;
  }
}
