/*
 * Holds five static tables of float coefficients keyed by Str, one per kind, with getters that
 * return 1.0 for absent keys. setCoefficientWithType picks a table by type string, while the typed
 * setters write to one table directly. serialize writes each table into its own named JSON array
 * of key/value objects, and unserialize reads the same array names back, so the two sets of names
 * must match. The state is process-wide, and reset clears every table.
 */
using System;
using ni.serialization;
using ni.utils.str;
using Collections;

namespace ni.game.logic
{
    public class GameplayCoefficientsManager
    {
        /// <summary>
        /// Field names used inside each serialized array item.
        /// </summary>
        private static readonly Str str_key = Str.create("key");
        private static readonly Str str_value = Str.create("value");

        /// <summary>
        /// Type strings accepted by setCoefficientWithType, compared with ==.
        /// </summary>
        private static readonly Str str_characterSpeed = Str.create("characterSpeed");
        private static readonly Str str_characterWorkTIme = Str.create("characterWorkTIme");
        private static readonly Str str_targetWorkTIme = Str.create("targetWorkTIme");
        private static readonly Str str_productionTime = Str.create("productionTime");
        private static readonly Str str_cost = Str.create("cost");
        
        /// <summary>
        /// Static, so every caller in the process shares these tables until reset clears them.
        /// </summary>
        private static KeyValueMap<Str, float> myCharacterSpeedCoefficientMap = new KeyValueMap<Str, float>();
        private static KeyValueMap<Str, float> myCharacterWorkTimeCoefficientMap = new KeyValueMap<Str, float>();
        private static KeyValueMap<Str, float> myTargetWorkTimeCoefficientMap = new KeyValueMap<Str, float>();
        private static KeyValueMap<Str, float> myProductionTimeCoefficientMap = new KeyValueMap<Str, float>();
        private static KeyValueMap<Str, float> myCostCoefficientMap = new KeyValueMap<Str, float>();

        public static void reset()
        {
            myCharacterSpeedCoefficientMap.clear();
            myCharacterWorkTimeCoefficientMap.clear();
            myTargetWorkTimeCoefficientMap.clear();
            myProductionTimeCoefficientMap.clear();
            myCostCoefficientMap.clear();
        }

        /// <summary>
        /// A type that matches none of the five strings is ignored with no error.
        /// </summary>
        public static void setCoefficientWithType(Str type, Str key, float value)
        {
            if ( type == str_characterSpeed )
            {
                setModifierValue(key, value, myCharacterSpeedCoefficientMap);
            }
            else if ( type == str_characterWorkTIme )
            {
                setModifierValue(key, value, myCharacterWorkTimeCoefficientMap);
            }
            else if ( type == str_targetWorkTIme )
            {
                setModifierValue(key, value, myTargetWorkTimeCoefficientMap);
            }
            else if ( type == str_productionTime )
            {
                setModifierValue(key, value, myProductionTimeCoefficientMap);
            }
            else if ( type == str_cost )
            {
                setModifierValue(key, value, myCostCoefficientMap);
            }
        }

        public static float getCharacterSpeedCoefficient(Str key)
        {
            return getModifierValue(key, myCharacterSpeedCoefficientMap);
        }

        public static float getCharacterWorkTimeCoefficient(Str key)
        {
            return getModifierValue(key, myCharacterWorkTimeCoefficientMap);
        }

        public static float getTargetWorkTimeCoefficient(Str key)
        {
            return getModifierValue(key, myTargetWorkTimeCoefficientMap);
        }

        public static float getProductionTimeCoefficient(Str key)
        {
            return getModifierValue(key, myProductionTimeCoefficientMap);
        }

        public static float getCostCoefficient(Str key)
        {
            return getModifierValue(key, myCostCoefficientMap);
        }

        public static void setCharacterSpeedCoefficient(Str key, float value)
        {
            setModifierValue(key, value, myCharacterSpeedCoefficientMap);
        }

        public static void setTargetWorkTimeCoefficient(Str key, float value)
        {
            setModifierValue(key, value, myTargetWorkTimeCoefficientMap);
        }

        public static void setCharacterWorkTimeCoefficient(Str key, float value)
        {
            setModifierValue(key, value, myCharacterWorkTimeCoefficientMap);
        }

        public static void setProductionTimeCoefficient(Str key, float value)
        {
            setModifierValue(key, value, myProductionTimeCoefficientMap);
        }

        public static void setCostCoefficient(Str key, float value)
        {
            setModifierValue(key, value, myCostCoefficientMap);
        }

        /// <summary>
        /// Missing keys yield 1.0. For example, a cost key never set returns 1.0, while one set to
        /// 0.5 returns 0.5.
        /// </summary>
        private static float getModifierValue(Str key, KeyValueMap<Str, float> map)
        {
            if (map.containsKey(key))
            {
                return map.get(key);
            }

            return 1.0f;
        }

        private static void setModifierValue(Str key, float value, KeyValueMap<Str, float> map)
        {
            map.set(key, value);
        }

        /// <summary>
        /// Writes into the given container, or into a new one when null, and returns it, so callers
        /// can add the arrays to an existing object.
        /// </summary>
        public static JsonSerializer serialize(JsonSerializer coefficientsContainer = null)
        {
            if ( coefficientsContainer == null )
            {
                coefficientsContainer = new JsonSerializer();
            }

            // These array names must match the ones unserialize reads.
            JsonSerializer.Array out_cs = coefficientsContainer.addArray("CharacterSpeedCoefficients");
            JsonSerializer.Array out_cwt = coefficientsContainer.addArray("CharacterWorkTimeCoefficients");
            JsonSerializer.Array out_twt = coefficientsContainer.addArray("TargetWorkTimeCoefficients");
            JsonSerializer.Array out_pt = coefficientsContainer.addArray("ProductionTimeCoefficients");
            JsonSerializer.Array out_cost = coefficientsContainer.addArray("CostCoefficients");
            
            serializeMapToArray(myCharacterSpeedCoefficientMap, out_cs);
            serializeMapToArray(myCharacterWorkTimeCoefficientMap, out_cwt);
            serializeMapToArray(myTargetWorkTimeCoefficientMap, out_twt);
            serializeMapToArray(myProductionTimeCoefficientMap, out_pt);
            serializeMapToArray(myCostCoefficientMap, out_cost);
            
            return coefficientsContainer;
        }

        /// <summary>
        /// Existing entries are not cleared first, so keys absent from the data keep their current
        /// values. Missing arrays are skipped.
        /// </summary>
        public static void unserialize(JsonSerializer coefficientsContainer)
        {
            JsonSerializer.Array in_cs = coefficientsContainer.getArray("CharacterSpeedCoefficients");
            JsonSerializer.Array in_cwt = coefficientsContainer.getArray("CharacterWorkTimeCoefficients");
            JsonSerializer.Array in_twt = coefficientsContainer.getArray("TargetWorkTimeCoefficients");
            JsonSerializer.Array in_pt = coefficientsContainer.getArray("ProductionTimeCoefficients");
            JsonSerializer.Array in_cost = coefficientsContainer.getArray("CostCoefficients");
            
            unserializeArrayToMap(in_cs, myCharacterSpeedCoefficientMap);
            unserializeArrayToMap(in_cwt, myCharacterWorkTimeCoefficientMap);
            unserializeArrayToMap(in_twt, myTargetWorkTimeCoefficientMap);
            unserializeArrayToMap(in_pt, myProductionTimeCoefficientMap);
            unserializeArrayToMap(in_cost, myCostCoefficientMap);
        }

        private static void unserializeArrayToMap(JsonSerializer.Array array, KeyValueMap<Str, float> map)
        {
            if ( array != null )
            {
                for ( int i = 0, length = array.size(); i < length; ++i )
                {
                    var serializer = array.getItem(i);
                    // An item without "value" stores 1.0, the same default the getters use.
                    setModifierValue(serializer.getStr(str_key.String), serializer.getFloat(str_value.String, 1.0f), map);
                }
            }
        }

        private static void serializeMapToArray(KeyValueMap<Str, float> map, JsonSerializer.Array array)
        {
            // The map is enumerated as plain objects, and only MapEntry items are written, each as
            // one key/value object.
            foreach ( object item in map )
            {
                if ( item is KeyValueMap<Str, float>.MapEntry kv )
                {
                    JsonSerializer serializer = array.addItem();
                    serializer.add(str_key.String, kv.Key);
                    serializer.add(str_value.String, kv.Value);
                }
            }
        }
    }
}
