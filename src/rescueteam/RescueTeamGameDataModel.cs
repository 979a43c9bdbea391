/*
 * Registers integer variables with the game's logic managers after the base data model finishes
 * its own file loading. The variables cover last-level results, the gameplay mode and extra-mode
 * flag, last shop points, and one purchase counter per shop slot. The value listener method has an
 * empty body.
 */
using UnityEngine;
using ni.core;
using ni.serialization;
using ni.utils.str;
using ni.utils.calc;
using System;
using ni.game.logic;
using Tweening;

namespace rescueteam
{
  public class RescueTeamGameDataModel : DataModel
  {
    public void setValueListener( CalcVarBase calcVar, IComparable oldValue, IComparable newValue )
    {
    }

    public override void loadFromFiles()
    {
      base.loadFromFiles();

      // This call and the mode-index and extra-flag calls go to globalLogicManager; the other
      // registrations go to logicManager.
      GameContext.globalLogicManager.addVariableInt( ni.game.logic.SystemStrings.str_lastLevelNum, Str.Empty, 0, "" );
      GameContext.logicManager.addVariableInt( ni.game.logic.SystemStrings.str_lastLevelStars, Str.Empty, 0, "" );
      GameContext.logicManager.addVariableInt( ni.game.logic.SystemStrings.str_lastLevelTime, Str.Empty, 0, "" );
      GameContext.logicManager.addVariableInt( ni.game.logic.SystemStrings.str_lastLevelBestTime, Str.Empty, 0, "" );

      GameContext.globalLogicManager.addVariableInt( ni.game.logic.SystemStrings.str_gameplayModeIndex, Str.Empty, 0, "" );
      GameContext.globalLogicManager.addVariableInt( ni.game.logic.SystemStrings.str_extraModeFlag, Str.Empty, 0, "" );
      GameContext.logicManager.addVariableInt( RescueTeamStrings.str_lastShopPoints, Str.Empty, 0, "" );

      for ( int p = 0; p < 16; p++ )
      {
        // Builds sixteen names, one per p from 0 to 15: global.shop0.purchase.counter through
        // global.shop15.purchase.counter.
        GameContext.logicManager.addVariableInt( Str.create( "global.shop" + p.ToString() + ".purchase.counter" ), Str.Empty, 0, "" );
      }
    }
  }
}
