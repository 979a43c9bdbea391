/*
 * Applies a list of variable calculations parsed from a string. loadFromJson passes the
 * "variables" text to SerializerHelper, which fills the expression and variable lists. When
 * conditions pass, process commits each expression in list order. setCustomVariables can rebuild
 * both lists from a level string named by customVar, falling back to the loaded text.
 */
using Audio;
using Collections;
using EditorEvents;
using ni.events;
using ni.game.based;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using System.Collections.Generic;
using ni.utils.calc;

namespace ni.game.logic.actions
{
	public class ChangeVariablesAction : ActionBase
	{
		protected string myVariablesString;
		protected ActionList<CalcVarOperation> myExpressions = new ActionList<CalcVarOperation>( 8 );
		public List<CalcVarBase> myVariables = new List<CalcVarBase>();
		public Str myCustomVar;

		public override ActionBase createInstance()
		{
			return new ChangeVariablesAction();
		}

		
		/// <summary>
		/// Signature shared by the four create*Operation factories; each builds one expression that
		/// writes to varyResult.
		/// </summary>
		private delegate ICalcVarExpression OPDelegate( CalcVarBase varyResult, VariableExpression left, VariableExpression right );

		private ICalcVarExpression createAddOperation( CalcVarBase varyResult, VariableExpression left, VariableExpression right )
		{
			return new AddExpression( varyResult, left, right );
		}

		private ICalcVarExpression createMinusOperation( CalcVarBase varyResult, VariableExpression left, VariableExpression right )
		{
			return new MinusExpression( varyResult, left, right );
		}

		private ICalcVarExpression createMulOperation( CalcVarBase varyResult, VariableExpression left, VariableExpression right )
		{
			return new MulExpression( varyResult, left, right );
		}

		/// <summary>
		/// Assignment needs only the right-hand side, so left is dropped.
		/// </summary>
		private ICalcVarExpression createAssignmentOperation( CalcVarBase varyResult, VariableExpression left, VariableExpression right )
		{
			return new AssignmentExpression( varyResult, right );
		}

		public override void loadFromJson( JsonSerializer json )
		{
			base.loadFromJson( json );

			myCustomVar = json.getStr( "customVar", Str.Empty );
			
			myVariablesString = json.getString( "variables", "" );
			// An empty or missing string leaves both lists as they are, which is empty for a fresh
			// instance.
			if( !string.IsNullOrEmpty( myVariablesString ) )
			{
				myExpressions.clear();
				myVariables.Clear();
				SerializerHelper.createExpressionsAndVariablesFromString( myVariablesString, myExpressions, myVariables );
			}
		}

		public override void process( features.FeatureBase feature, ForwardingEntity entity, ActionCallback complete )
		{
			base.process( feature, entity, complete );

			if( checkAllConditions( entity ) )
			{
				// Commits run in list order; the callback follows whether or not the conditions
				// passed.
				for( int i = 0; i < myExpressions.size(); i ++ )
				{
					myExpressions.get( i ).commit();
				}
			}
			
			complete();
		}

		public List<CalcVarBase> getVariables()
		{
			return myVariables;
		}

		public bool hasCustomVariable()
		{
			return !Str.isNullOrEmpty( myCustomVar );
		}

		public virtual void setCustomVariables( LevelObject lo )
		{
			// A blank level string falls back to the loaded "variables" text, so a rebuild then
			// restores the JSON setup. Both lists are cleared first so old expressions never mix
			// with new ones.
			string customVal = lo.getLevelString( myCustomVar ).ToString();
			if( string.IsNullOrEmpty( customVal ) )
			{
				customVal = myVariablesString;
			}
			
			myExpressions.clear();
			myVariables.Clear();
			SerializerHelper.createExpressionsAndVariablesFromString( customVal, myExpressions, myVariables );
		}
	}

	public class ChangeVariablesActionEvent : AbstractEvent
	{
		public readonly ForwardingEntity entity;
		public readonly ChangeVariablesAction action;
		
		public ChangeVariablesActionEvent( ForwardingEntity entity, ChangeVariablesAction action )
		{
			this.entity = entity;
			this.action = action;
		}
	}
}
