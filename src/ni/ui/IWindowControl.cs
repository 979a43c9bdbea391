using ni.ui;
using UnityEngine;

namespace ni.ui
{
/// <summary>
/// The IWindowControl interface.
/// </summary>
public interface IWindowControl
{
/// <summary>
/// Sets the width of the window.
/// </summary>
void setWindowWidth( float width );

/// <summary>
/// Sets the height of the window.
/// </summary>
void setWindowHeight( float height );

/// <summary>
/// Gets the width of the window.
/// </summary>
/// <returns>
/// The window width.
/// </returns>
float getWindowWidth();

/// <summary>
/// Gets the height of the window.
/// </summary>
/// <returns>
/// The window height.
/// </returns>
float getWindowHeight();

/// <summary>
/// Sets the window x.
/// </summary>
/// <param name='x'>
/// The X coordinate.
/// </param>
void setWindowX( float x );

/// <summary>
/// Sets the window y.
/// </summary>
/// <param name='y'>
/// The Y coordinate.
/// </param>
void setWindowY( float y );

/// <summary>
/// Gets the window x.
/// </summary>
/// <returns>
/// The window x.
/// </returns>
float getWindowX();

/// <summary>
/// Gets the window y.
/// </summary>
/// <returns>
/// The window y.
/// </returns>
float getWindowY();

/// <summary>
/// Applies the changes.
/// </summary>
void applyModifications();
}
}
