/*
 * Contract for objects whose alpha can be set and read back as a float.
 */
using UnityEngine;

namespace ni.game.based
{
public interface IAlphable
{
void setAlpha( float value );

float getAlpha();
}
}
