/*
 * Defines one game resource from JSON: a name, icons, and a float or int variable registered in
 * the game's LogicManager with the given tag, default and range. It also registers an int counter
 * global.<name>.incremented.counter tagged clearAfterLevelLoading. For every resource except
 * workers, each increase of the main variable is added to that counter.
 */
using ni.game.logic;
using ni.serialization;
using ni.utils.calc;
using ni.utils.str;
using Tweening;

namespace ni.game.gameresources
{
	public class GameResource : ISerializable
	{
		public void serialize(JsonSerializer serializer)
		{
		}

		public void unSerialize(JsonSerializer serializer)
		{
			myName = serializer.getStr("name");
			myIcon = serializer.getStr("icon");
			myIcon2 = serializer.getStr("icon2");

			Str type = serializer.getStr("type");

			string range = serializer.getString("range");

			var logicManager = GameContext.logicManager;

			Str tag = serializer.getStr("tag");
			if (type == str_float)
			{
				myCalcVar = logicManager.addVariableFloat(myName, tag, serializer.getFloat("default", 0), range);
			}
			else
			{
				// Any type other than float creates an int variable.
				myCalcVar = logicManager.addVariableInt(myName, tag, serializer.getInt("default"), range);
			}

			myCalcVarIncremented = GameContext.logicManager.addVariableInt(Str.create("global." + myCalcVar.getName().String + ".incremented.counter"), str_clearAfterLevelLoading, 0, "");

			if (myCalcVar.getName() != str_workers)
				myCalcVar.addValueListener(setValueListener);
		}

		private static readonly Str str_float = Str.create("float");
		private static readonly Str str_workers = Str.create("workers");
		private static readonly Str str_clearAfterLevelLoading = Str.create("clearAfterLevelLoading");

		public void setValueListener(CalcVarBase calcVar, float oldValue, float newValue)
		{
			// Only increases count: a change from 3 to 8 adds 5, and a change from 8 to 2 adds
			// nothing.
			float delta = newValue - oldValue;
			if (delta > 0)
			{
				myCalcVarIncremented.inc(delta);
			}
		}

		public Str getName()
		{
			return myName;
		}

		/// <summary>
		/// Falls back to the resource name when no icon is set.
		/// </summary>
		public Str getIcon()
		{
			if (!Str.isNullOrEmpty(myIcon))
				return myIcon;

			return myName;
		}

		public Str getIcon2()
		{
			return myIcon2;
		}

		public CalcVarBase getValue()
		{
			return myCalcVar;
		}

		private Str myName;
		private Str myIcon;
		private Str myIcon2;
		private CalcVarBase myCalcVar;
		private CalcVarBase myCalcVarIncremented;
	}
}
