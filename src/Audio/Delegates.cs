/*
 * Declares the callback delegate types shared across the program. It also declares small contracts
 * for destroyable objects, visitor double dispatch over QueueHandle and an integer Value property,
 * plus two internal colour index bytes.
 */
namespace Audio
{
/// <summary>
/// callback defaults to null, so the handler can be invoked with no argument at all.
/// </summary>
public delegate void OptionalObjectHandler( object callback = null );

public delegate void ExceptionHandler( System.Exception error );

public delegate void StringHandler( string text );

public delegate void ColorHandler( UnityEngine.Color color );

public delegate bool DotPredicate( ni.game.spots.Dot dot );

public delegate int IntFunc();

public delegate float FloatFunc();

public delegate ni.utils.str.Str StrFunc();

/// <summary>
/// Has the same signature as FloatCallback yet is a distinct type, so an instance of one cannot be
/// assigned to the other without wrapping.
/// </summary>
public delegate void FloatCallbackAlt( float value );

public delegate void FloatCallback( float value );

public delegate void IntCallback( int value );

public delegate void VoidAction();

public delegate object ObjectFunc( object input, Blackboard2 out_result );

public delegate void ObjectPairHandler( ObjectFunc on_promise_success, ObjectFunc on_promise_fail );

public delegate void BaseObjectHandler( ni.game.based.BaseObject bo );

public delegate bool BaseObjectPredicate( ni.game.based.BaseObject bo );

public delegate void ActionCallback();

public delegate bool BoolFunc();

public delegate bool IntPredicate( int value );

public delegate void PartHandler( App.Entity entity );

public delegate void DescriptorHandler( ni.game.logic.GameObjectDescriptor descriptor );

public interface IDestroyable
{
bool isAlive();

void destroy();
}

internal static class ColorIndices
{
public const byte Black = 0;
public const byte Red = 1;
}

public interface IVisitor
{
void Visit( QueueHandle handle );
}

public interface IValueProperty
{
int Value
{
get;
set;
}
}

public interface IVisitorAccept
{
void Accept( IVisitor visitor );
}
}
