/*
 * Holds sound settings read from JSON. minTime defaults to 25000 and maxTime defaults to the
 * loaded MinTime, so giving only minTime makes the two equal; this is why MinTime must be read
 * first.
 */
using ni.serialization;
using ni.utils.str;

namespace Audio
{
  public class Collections2
  {
    public Str SoundKey = (Str) null;
    public Str VariableName = (Str) null;
    public Str Role = (Str) null;
    public Str Label = (Str) null;
    public int SpecialValue;
    public int MinTime;
    public int MaxTime;

    public void Load(JsonSerializer serializer)
    {
      this.SoundKey = serializer.getStr("soundKey");
      this.VariableName = serializer.getStr("variable");
      this.Role = serializer.getStr("role");
      this.Label = serializer.getStr("label");
      this.SpecialValue = serializer.getInt("specialValue", 0);
      this.MinTime = serializer.getInt("minTime", 25000);
      this.MaxTime = serializer.getInt("maxTime", this.MinTime);
    }
  }
}
