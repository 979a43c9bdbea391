/*
 * Part kinds, with normal (0) first, plus a delegate that receives a RendererHolder.
 */
namespace ni.game.based
{
public delegate void PartDelegate( ni.animation.RendererHolder rendererHolder );

public enum PartTypeEnum
{
normal,
shadow,
hotzone,
particle,
indicator,
bounds,
Up,
FastUp,
}
}
