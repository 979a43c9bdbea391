using System;
using System.Collections;
using System.Collections.Generic;
using ni.serialization;
using ni.utils.str;

namespace ni.utils.calc
{
    /// <summary>Named values in the order they were first added; written as one JSON object of numbers.</summary>
    public class VariablesList
    {
        private readonly List<Variable> myVariables = new List<Variable>();

        /// <summary>Adds the variable, or replaces the one of the same name in its place.</summary>
        public void addVariable(Variable variable)
        {
            int index = myVariables.FindIndex(v => v.getName() == variable.getName());
            if (index < 0)
                myVariables.Add(variable);
            else
                myVariables[index] = variable;
        }

        /// <summary>The value of the named variable, null when there is none.</summary>
        public IComparable getVariableValue(Str name)
        {
            Variable variable = myVariables.Find(v => v.getName() == name);
            return variable == null ? null : variable.getValue();
        }

        public List<Variable> getVariablesList()
        {
            return myVariables;
        }

        public void forEach(Action<Variable> action)
        {
            myVariables.ForEach(action);
        }

        public void serialize(JsonSerializer serializer)
        {
            for (int i = 0; i < myVariables.Count; i++)
                serializer.add(myVariables[i].getName().String, myVariables[i].getValue());
        }

        public void unSerialize(JsonSerializer serializer)
        {
            myVariables.Clear();
            IEnumerator keys = serializer.getKeys();
            while (keys.MoveNext())
            {
                string key = (string)keys.Current;
                addVariable(new Variable(Str.create(key), (IComparable)serializer.getValue(key)));
            }
        }
    }
}
