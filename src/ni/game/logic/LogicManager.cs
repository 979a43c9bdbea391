/*
 * Registry of named calculation variables, stored by name and also grouped by tag, with helpers
 * that build CalcRule objects from them. Variables are created once through addVariableInt or
 * addVariableFloat, and later adds with the same name return the first instance. Reads go through
 * getVariable, which creates a zero float variable for an unknown name, while setVariableValue
 * requires the name to exist already. Rules resolve their source and target names through the same
 * lookup.
 */
using System;
using System.Collections.Generic;

using App;

using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;

using UnityEngine;

namespace ni.game.logic
{
	public class LogicManager
	{
		//--------------------------------------------------
		public class VariableNotFoundException : ParseException
		{
			/// <summary>
			/// Name of the variable that could not be resolved; the message text carries it too.
			/// </summary>
			public Str myVarName;

			public VariableNotFoundException(Str varName) : base("Variable not found: " + varName.String)
			{
				myVarName = varName;
			}
		}

		//--------------------------------------------------
		private void addVariableByTag(Str tag, CalcVarBase calcVar)
		{
			// A tag's inner dictionary is created on first use. Dictionary.Add throws if the same
			// name is added twice under one tag, which the callers avoid by tagging only newly
			// created variables.
			if (!myVariablesByTags.ContainsKey(tag))
			{
				myVariablesByTags.Add(tag, new Dictionary<Str, CalcVarBase>());
			}
			Dictionary<Str, CalcVarBase> varsByTags = myVariablesByTags[tag];
			varsByTags.Add(calcVar.getName(), calcVar);
		}
		
		//--------------------------------------------------
		private readonly Dictionary<Str, CalcVarBase> myVariables = new Dictionary<Str, CalcVarBase>();
		//--------------------------------------------------
		public CalcVarBase addVariableInt(Str name, Str tag, int value, string range = "")
		{
			CalcVarBase calcVar;
			// An existing variable with this name is returned unchanged, even if its type, tag,
			// value or range differ from the arguments.
			myVariables.TryGetValue(name, out calcVar);
			if (calcVar == null)
			{
				calcVar = new CalcVarInt(name, value, value, range);
				myVariables.Add(name, calcVar);
				addVariableByTag(tag, calcVar);
			}
			return calcVar;
		}

		//---------------------------------------------------
		public CalcVarBase addVariableFloat(Str name, Str tag,  float value, string range = "")
		{
			CalcVarBase calcVar;
			myVariables.TryGetValue(name, out calcVar);
			if (calcVar == null)
			{
				calcVar = new CalcVarFloat(name, value, value, range);
				myVariables.Add(name, calcVar);
				addVariableByTag(tag, calcVar);
			}
			return calcVar;
		}

		//---------------------------------------------------
		public void setVariableValue(Str name, int value)
		{
			// The dictionary indexer throws KeyNotFoundException for an unknown name; unlike
			// getVariable, nothing is created here.
			CalcVarBase calcVar = (CalcVarBase)myVariables[name];
			calcVar.setValue(value);
		}

		//---------------------------------------------------
		public void setVariableValue(Str name, float value)
		{
			CalcVarBase calcVar = (CalcVarBase)myVariables[name];
			calcVar.setValue(value);
		}

		//---------------------------------------------------
		public int getVariableValueAsInt(Str varName)
		{
			CalcVarBase varBase = getVariable(varName);
            return TypeConvert.asInt(varBase.getValue());
        }

		//---------------------------------------------------
		public float getVariableValueAsFloat(Str varName)
		{
			CalcVarBase varBase = getVariable(varName);
            return TypeConvert.asFloat(varBase.getValue());
        }

		//---------------------------------------------------
		public IComparable getVariableDefaultValue(Str name) 
		{
			return ((CalcVarBase)getVariable(name)).getDefaultValue();
		}

		//---------------------------------------------------
		public IComparable getVariableValue(Str name) 
		{
			return ((CalcVarBase)getVariable(name)).getValue();
		}

		//---------------------------------------------------
		public CalcVarBase tryGetVariable(Str name)
		{
			CalcVarBase result;
			myVariables.TryGetValue(name, out result);
            return result;
		}
	    
		//---------------------------------------------------
		public CalcVarBase getVariable(Str name)
		{
			// A missing name is logged and registered as a float with value 0 and the empty tag,
			// so callers get a usable variable instead of an exception. That variable stays
			// registered for later lookups.
			if (!myVariables.ContainsKey(name))
			{
				Debug.LogError("Variable not found: " + name);
				addVariableFloat(name, Str.Empty, 0);
			}
			return myVariables[name];
		}
	    
		//---------------------------------------------------
		public bool containsVar(Str name)
		{
			return myVariables.ContainsKey(name);
		}

		//---------------------------------------------------
		public List<CalcVarBase> getVariables()
		{
			// Returns a copy, so adding to or removing from the list leaves the registry
			// unchanged.
			List<CalcVarBase> result = new List<CalcVarBase>(myVariables.Values);
			return result;
		}

		//---------------------------------------------------
		private static readonly List<CalcVarBase> emptyVariables = new List<CalcVarBase>();
		
		//---------------------------------------------------
		public List<CalcVarBase> getVariables(Str tag)
		{
			Dictionary<Str, CalcVarBase> varsByTags;
			myVariablesByTags.TryGetValue(tag, out varsByTags);
			if (varsByTags != null)
			{
				return new List<CalcVarBase>(varsByTags.Values);
			}
			else 
			{
				// Every unknown tag returns the same shared static list, so callers should only
				// read it.
				return emptyVariables;
			}
		}

		//---------------------------------------------------
		private readonly Dictionary<Str, Dictionary<Str, CalcVarBase>> myVariablesByTags = new Dictionary<Str, Dictionary<Str, CalcVarBase>>();
		/// <summary>
		/// Target for rules built without a target name, and every such rule shares this one
		/// variable. Its name comes from the static stub field, which is initialised before any
		/// instance exists.
		/// </summary>
		private readonly CalcVarBase myStubVar = new CalcVarInt(stub, 0, 0, "");
		private static readonly Str stub = Str.create("stub");
		//---------------------------------------------------
		public CalcRule addRule(Str name, Str[] srcVars, Str targetVarName = null) 
		{
			CalcVarBase targetVar = myStubVar;
			if (targetVarName != null)
			{
				// Target and source names go through getVariable, so unknown names are created as
				// zero floats rather than failing.
				targetVar = getVariable(targetVarName);
			}
			CalcRule rule = new CalcRule(name, targetVar);
			for (int i = 0; i < srcVars.Length; i = i + 1)
			{
				Str varName = srcVars[i];
				rule.addSourceValue(getVariable(varName), true);
			}
			return rule;
		}
		
		//---------------------------------------------------
		public CalcRule addRule(Str name, CalcVarBase[] srcVars, Str targetVarName = null) 
		{
			CalcVarBase targetVar = myStubVar;
			if (targetVarName != null)
			{
				targetVar = getVariable(targetVarName);
			}
			CalcRule rule = new CalcRule(name, targetVar);
			for (int i = 0; i < srcVars.Length; i = i + 1)
			{
				rule.addSourceValue(srcVars[i], true);
			}
			return rule;
		}

		//---------------------------------------------------
		public CalcRule addRule(Str name, CalcVarBase[] srcVars, CalcVarBase targetVar)
		{
			// No lookup is done here; the given variables are used as they are, whether or not
			// they are registered in this manager.
			CalcRule rule = new CalcRule(name, targetVar);
			for (int i = 0; i < srcVars.Length; i = i + 1)
			{
				rule.addSourceValue(srcVars[i], true);
			}
			return rule;
		}

		//---------------------------------------------------
		public bool isVariableTagged(Str varName, Str tag)
		{
			// Checks the tag first so the inner lookup never runs against a missing key.
			return myVariablesByTags.ContainsKey(tag) && myVariablesByTags[tag].ContainsKey(varName);
		}
	}
}
