using System;
namespace ni.game.based
{
/// <summary>
/// The IBaseObjectFabric interface.
/// </summary>
public interface IBaseObjectFabric
{
/// <summary>
/// Determines whether [need load from file].
/// </summary>
/// <returns>
/// <c>true</c> if [need load from file]; otherwise, <c>false</c>.
/// </returns>
bool needLoadFromFile();

/// <summary>
/// Creates the instance.
/// </summary>
/// <returns>
/// The instance.
/// </returns>
BaseObject createInstance();

/// <summary>
/// Gets the type.
/// </summary>
/// <returns>
/// The type.
/// </returns>
Type getType();

/// <summary>
/// Destroys the instance.
/// </summary>
/// <param name='bo'>
/// Bo.
/// </param>
void destroyInstance( BaseObject bo );
}
}
