using UnityEngine;
using UnityEngine.UI;

namespace ni.ui.std
{
    /// <summary>A rectangle of one colour (a marker, an indicator).</summary>
    public class ImageStd : ObjectStd
    {
        private readonly Image myImage;

        public ImageStd(string name)
        {
            _init(name);
            myImage = gameObject.AddComponent<Image>();
        }

        public Color color { get => myImage.color; set => myImage.color = value; }
    }
}
