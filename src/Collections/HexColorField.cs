using ni.serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Collections
{
    /// <summary>The colour picker's hex field: its image shows the colour its text names.</summary>
    public class HexColorField : MonoBehaviour
    {
        public void setHex(string hex)
        {
            Image image = GetComponent<Image>();
            // Without an Image component the call does nothing.
            if (image != null)
            {
                image.color = SerializerHelper.colorFromString(hex);
            }
        }
    }
}
