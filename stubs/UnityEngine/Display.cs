// Stands in for Unity's UnityEngine.Display: the monitors; here one, of the screen's starting size.
namespace UnityEngine
{
    public class Display
    {
        public static Display main { get; } = new Display();
        public static Display[] displays { get; } = { main };

        public int systemWidth { get; } = 1920;
        public int systemHeight { get; } = 1080;
    }
}
