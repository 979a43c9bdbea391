using System.Collections.Generic;
using ni.utils.str;

namespace ni.game.logic.features
{
	public class ConditionBlock
	{
		public readonly List<Condition> myConditions = new List<Condition>();

		/// <summary>
		/// if any condition is false, return false
		/// </summary>
		public bool checkAllConditions()
		{
			int length = myConditions.Count;
			for (int i = 0; i < length; i++)
			{
				// Stops at the first false, so later checks never run; an empty list returns true.
				if (!myConditions[i].check())
				{
					return false;
				}
			}

			return true;
		}
	}
}
