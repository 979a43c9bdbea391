using System;

namespace ni.game.based
{
    /// <summary>Marks a method of a scene object that scenarios may call (the scenarioAction command).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ScenarioActionAttribute : Attribute
    {
    }
}
