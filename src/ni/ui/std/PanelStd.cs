using UnityEngine;
using UnityEngine.UI;

namespace ni.ui.std
{
    /// <summary>A rectangle of one colour holding other elements; panels made in code derive from it.</summary>
    public class PanelStd : ObjectStd
    {
        protected void _init(string name, Color color)
        {
            _init(name);
            gameObject.AddComponent<Image>().color = color;
        }
    }
}
