/*
 * Reads a level's start data from its JSON description: the three-star time and the weather,
 * lightning and darkness settings. It then hands the nested "values" object to the VariablesList
 * base, which reads the start values of the variables from it.
 */
using ni.serialization;
using ni.utils.calc;

namespace ni.core
{
    /// <summary>
    ///     The start data of a level: the start values of its variables ("values"), the seconds it takes for three stars,
    ///     and its weather (rain or snow particles, lightning, darkness).
    /// </summary>
    public class LevelData : VariablesList
    {
        public int ThreeStarsLevelTime;
        public string Weather;
        public string WeatherAnimator;
        public string WeatherSequence;
        public float WeatherStartSizeX;
        public float WeatherStartSizeY;
        public float WeatherParticleAngle;
        public float WeatherAngle;
        public float WeatherIntensity;
        public float WeatherSpeed;
        public bool IsLightning;
        public bool IsDarkness;
        public float DarknessAlpha;

        public LevelData(int threeStarsLevelTime)
        {
            ThreeStarsLevelTime = threeStarsLevelTime;
        }

        public override void unSerialize(JsonSerializer serializer)
        {
            // The constructor's time is the default, so a description without
            // "threeStarsLevelTime" keeps it: new LevelData(60) read from data lacking the key
            // still has 60.
            ThreeStarsLevelTime = serializer.getInt("threeStarsLevelTime", ThreeStarsLevelTime);
            Weather = serializer.getString("weather");
            WeatherAnimator = serializer.getString("weatherAnimator");
            WeatherSequence = serializer.getString("weatherSequence");
            WeatherStartSizeX = serializer.getFloat("weatherStartSizeX");
            WeatherStartSizeY = serializer.getFloat("weatherStartSizeY");
            WeatherParticleAngle = serializer.getFloat("weatherParticleAngle");
            WeatherAngle = serializer.getFloat("weatherAngle");
            WeatherIntensity = serializer.getFloat("weatherIntensity");
            WeatherSpeed = serializer.getFloat("weatherSpeed");
            // These JSON keys drop the "Is" of the field names: "lightning" and "darkness".
            IsLightning = serializer.getBool("lightning");
            IsDarkness = serializer.getBool("darkness");
            DarknessAlpha = serializer.getFloat("darknessAlpha");
            // The variable start values are optional; without a "values" object the base list is
            // not read from this description at all.
            JsonSerializer values = serializer.getObject("values");
            if (values != null)
                base.unSerialize(values);
        }
    }
}
