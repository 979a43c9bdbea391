/*
 * Kinds of extra editor window, with NONE as the zero default.
 */
namespace ni.leveleditor
{
public enum AdditionalWindowType
{
NONE,
PROPERTIES,
LAYERS,
GLOBALS
}
}
