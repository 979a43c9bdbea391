/*
 * Holds one constant, the z value 900 for level objects.
 */
namespace ni.ui
{
public static class UIParameters
{
public const float LEVEL_OBJECTS_Z = 900f;
}
}
