using System.Collections;
using System.Collections.Generic;
using App;
using Audio;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.manuscript
{
    /// <summary>
    ///     Runs the scenarios of the scenes loaded, a step each frame. Scenarios of a type may be held (disabled) or
    ///     removed together, and all of them held while a window is on top. The engine's own scripts are libraries of
    ///     commands that scenarios take in by name: Data/Scenarios/engine holds each library's commands under its name.
    /// </summary>
    public static class ManuscriptEngine
    {
        private static readonly Str str_DataScenariosEngine = Str.create("Data/Scenarios/engine");

        private static readonly List<Manuscript> myScripts = new List<Manuscript>();
        private static readonly List<Str> myDisabledTypes = new List<Str>();
        private static readonly Dictionary<string, JsonSerializer.Array> myLibraries = new Dictionary<string, JsonSerializer.Array>();
        private static bool myIsExecutionAllowed = true;

        public static void loadEngineScripts()
        {
            myLibraries.Clear();
            JsonSerializer json = JsonSerializer.createFromTextFile(str_DataScenariosEngine, false);
            if (json == null)
                return;
            IEnumerator names = json.getKeys();
            while (names.MoveNext())
            {
                string name = (string)names.Current;
                myLibraries[name] = json.getArray(name);
            }
        }

        /// <summary>The commands of the engine's library named so.</summary>
        public static JsonSerializer.Array getLibrary(string name)
        {
            JsonSerializer.Array library;
            if (!myLibraries.TryGetValue(name, out library))
                throw new ParseException("Unknown scenario library: " + name);
            return library;
        }

        /// <summary>Reads a scenario and runs it from now on.</summary>
        public static Manuscript loadScript(JsonSerializer serializer)
        {
            Manuscript script = new Manuscript();
            script.unSerialize(serializer);
            myScripts.Add(script);
            return script;
        }

        /// <summary>Runs a step of each scenario whose type is enabled (unless removed meanwhile); the scenarios done leave.</summary>
        public static void update()
        {
            if (!myIsExecutionAllowed)
                return;
            Manuscript[] scripts = myScripts.ToArray();
            for (int i = 0; i < scripts.Length; i++)
            {
                if (!myScripts.Contains(scripts[i]))
                    continue;
                if (!myDisabledTypes.Contains(scripts[i].getType()))
                    scripts[i].execute(Time.deltaTime);
                if (scripts[i].isCompleted())
                    myScripts.Remove(scripts[i]);
            }
        }

        public static void allowExecution(bool isAllowed)
        {
            myIsExecutionAllowed = isAllowed;
        }

        public static void enableScriptsForType(Str type, bool isEnabled)
        {
            myDisabledTypes.Remove(type);
            if (!isEnabled)
                myDisabledTypes.Add(type);
        }

        public static bool isEnabledScriptsForType(Str type)
        {
            return !myDisabledTypes.Contains(type);
        }

        public static void addCompletedDelegateForScriptsByType(Str type, VoidAction completedDelegate)
        {
            for (int i = 0; i < myScripts.Count; i++)
            {
                if (myScripts[i].getType() == type)
                    myScripts[i].addCompletedListener(completedDelegate);
            }
        }

        public static void removeScriptsByType(Str type)
        {
            for (int i = myScripts.Count - 1; i >= 0; i--)
            {
                if (myScripts[i].getType() == type)
                {
                    myScripts[i].stopListen();
                    myScripts.RemoveAt(i);
                }
            }
        }

        public static void removeAll()
        {
            for (int i = 0; i < myScripts.Count; i++)
            {
                myScripts[i].stopListen();
            }
            myScripts.Clear();
        }

        public static int getCount()
        {
            return myScripts.Count;
        }
    }
}
