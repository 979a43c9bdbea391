/*
 * A ChangeVariablesAction that reports its type as changeVariables and rebuilds its expressions
 * and variables from the level string named by myCustomVar. That string is prefixed with "trader"
 * before parsing, so "abc" becomes "traderabc". An empty or missing string leaves the previous
 * expressions and variables in place.
 */
using ni.game.based;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;

namespace rescueteam.logic.features
{
    public class TraderCounterAction : ChangeVariablesAction
    {
        static readonly Str str_trader = Str.create("trader");

        public override ActionBase createInstance()
        {
            return new TraderCounterAction();
        }

        public override Str getType()
        {
            return SystemStrings.str_changeVariables;
        }

        public override void setCustomVariables(LevelObject lo)
        {
            string levelEnemyWaves = lo.getLevelString(myCustomVar).String;

            if(!string.IsNullOrEmpty(levelEnemyWaves))
            {
                levelEnemyWaves = str_trader.String + levelEnemyWaves;
                // Both collections are cleared first, so the parsed entries replace the old ones
                // instead of being added to them.
                myExpressions.clear();
                myVariables.Clear();

                SerializerHelper.createExpressionsAndVariablesFromString(levelEnemyWaves, myExpressions, myVariables);
            }
        }
    }
}
