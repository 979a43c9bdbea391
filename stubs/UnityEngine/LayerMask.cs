// Stands in for Unity's UnityEngine.LayerMask: the names of the built-in layers (the project defines no others here).
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] myNames = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        /// <summary>The layer's number, -1 for a name no layer has.</summary>
        public static int NameToLayer(string layerName)
        {
            return System.Array.IndexOf(myNames, layerName);
        }
    }
}
