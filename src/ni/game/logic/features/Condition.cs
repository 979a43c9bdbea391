/*
 * Each condition joins its block's list when constructed, and checkAllConditions asks the block to
 * run every condition's check, stopping at the first false.
 */
using Audio;
using ni.utils.str;

namespace ni.game.logic.features
{
	public class Condition
	{
		private readonly ConditionBlock myConditionBlock;

		public readonly BoolFunc check;
		
		public Str type;

		private bool context;

		public Condition(ConditionBlock conditionBlock, BoolFunc checkDelegate = null)
		{
			myConditionBlock = conditionBlock;
			
			myConditionBlock.myConditions.Add(this);
			
			if (checkDelegate != null)
			{
				check = checkDelegate;
			}
			else
			{
				// The default check is true only during this condition's own checkAllConditions
				// call, so another default condition in the same block fails it.
				check = () => context;
			}
		}
		
		public bool checkAllConditions()
		{
			context = true;
			bool result = myConditionBlock.checkAllConditions();
			context = false;
			
			return result;
		}
	}
}
