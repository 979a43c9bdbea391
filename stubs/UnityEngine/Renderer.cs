// Stands in for Unity's UnityEngine.Renderer: what an object is drawn with, held (nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material myMaterial;
        private bool myOwnMaterial;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => myMaterial;
            set { myMaterial = value; myOwnMaterial = false; }
        }

        /// <summary>This renderer's own copy of the shared material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!myOwnMaterial && myMaterial != null)
                {
                    myMaterial = new Material(myMaterial) { name = myMaterial.name + " (Instance)" };
                    myOwnMaterial = true;
                }
                return myMaterial;
            }
            set => sharedMaterial = value;
        }
    }
}
