/*
 * Static helpers that convert floats to ints and back, either unscaled or scaled by 100 for
 * percent, hundredths and cents, rounding with Mathf.RoundToInt on the way to int.
 */
using UnityEngine;

namespace App {
    public static class NumericConversions {
        public static int RoundToInt(float f) {
            return Mathf.RoundToInt(f);
        }

        public static int FloatToPercentInt(float f) {
            // Mathf.RoundToInt rounds an exact half to the even integer, so 0.125f becomes 12.5
            // and then 12, not 13.
            return Mathf.RoundToInt(f * 100f);
        }

        public static int FloatToHundredthsInt(float f) {
            return Mathf.RoundToInt(f * 100f);
        }

        public static int FloatToCentsInt(float f) {
            return Mathf.RoundToInt(f * 100f);
        }

        public static float IntToFloat(int i) {
            return i;
        }

        public static float HundredthsToFloat(int i) {
            // Casting before the division keeps the fraction, so 5 gives 0.05f rather than 0.
            return (float) i / 100f;
        }

        public static float CentsToFloat(int i) {
            return (float) i / 100f;
        }

        public static float PercentToFloat(int i) {
            return (float) i / 100f;
        }
    }
}
