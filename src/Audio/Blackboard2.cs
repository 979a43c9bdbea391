/*
 * A string-keyed store of arbitrary values with a link to a parent board; Get throws
 * KeyNotFoundException for a missing key and does not consult the parent.
 */
using System.Collections.Generic;

namespace Audio
{
  public class Blackboard2
  {
    private readonly Dictionary<string, object> myDictionary = new Dictionary<string, object>();
    private Blackboard2 myParentBlackboard;

    public object Get(string key) => this.myDictionary[key];

    public void Set(string key, object value) => this.myDictionary[key] = value;

    public object GetParent() => (object) this.myParentBlackboard;

    public void SetParent(Blackboard2 parent) => this.myParentBlackboard = parent;
  }
}
