/*
 * Keeps a list of named values, at most one per name when added through addVariable, and maps it
 * to and from a JSON object whose keys are the names. Lookups scan the list linearly, and
 * serialize writes entries in list order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ni.serialization;
using ni.utils.str;

namespace ni.utils.calc
{
    /// <summary>Named numeric values, one per name, kept in a JSON object as "name": value.</summary>
    public class VariablesList
    {
        private readonly List<Variable> myVariables = new List<Variable>();

        /// <summary>Adds the variable, in place of the one of the same name.</summary>
        public void addVariable(Variable variable)
        {
            // A name already present is overwritten in place, keeping its position in the list.
            int index = indexOf(variable.getName());
            if (index >= 0)
                myVariables[index] = variable;
            else
                myVariables.Add(variable);
        }

        /// <summary>The value of the variable named so, null when there is none.</summary>
        public IComparable getVariableValue(Str name)
        {
            int index = indexOf(name);
            return index >= 0 ? myVariables[index].getValue() : null;
        }

        /// <summary>
        /// Returns the live list, so edits made by callers bypass the one-per-name rule of
        /// addVariable.
        /// </summary>
        public List<Variable> getVariablesList()
        {
            return myVariables;
        }

        public void forEach(Action<Variable> action)
        {
            for (int i = 0; i < myVariables.Count; i++)
            {
                action(myVariables[i]);
            }
        }

        public void serialize(JsonSerializer serializer)
        {
            for (int i = 0; i < myVariables.Count; i++)
            {
                serializer.add(myVariables[i].getName().String, myVariables[i].getValue());
            }
        }

        public virtual void unSerialize(JsonSerializer serializer)
        {
            IEnumerator keys = serializer.getKeys();
            while (keys.MoveNext())
            {
                string key = (string)keys.Current;
                // Keys go through addVariable, so entries already in the list with these names are
                // replaced while the others stay.
                addVariable(new Variable(Str.create(key), (IComparable)serializer.getValue(key)));
            }
        }

        private int indexOf(Str name)
        {
            for (int i = 0; i < myVariables.Count; i++)
            {
                // Names are matched with Str's == operator.
                if (myVariables[i].getName() == name)
                    return i;
            }
            return -1;
        }
    }
}
