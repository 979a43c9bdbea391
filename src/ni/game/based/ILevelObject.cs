/*
 * Contract for saving and loading level objects by path and preparing them for the editor with x
 * and y sizes.
 */
namespace ni.game.based
{
public interface ILevelObject
{
void save( string path );

void load( string path );

void loadFromFile( ni.utils.str.Str path );

void loadFromDirectFile( ni.utils.str.Str path );

void prepareForEditor( int xSize, int ySize );
}
}
