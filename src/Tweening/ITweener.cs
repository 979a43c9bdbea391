/*
 * Declares the tweener contract, a named tween that plays forward or reversed and reports its
 * progress and completion. A tween can be rewound, sped up, stopped or destroyed with its
 * completed delegate optionally suppressed, and it chains a follow-up tween through Then.
 */
using ni.utils.str;

namespace Tweening
{
public delegate void ObjectHandler( object target );

public delegate float InterpolateFunction( float time, float from, float change, float duration );

public delegate void VoidHandler();

public interface ITweener
{
Str GetName();

void SetName( Str name );

void Rewind();

bool IsRunning();

float GetProgress();

void update( bool suppressCompletedDelegate = false );

void Stop( bool suppressCompletedDelegate = false );

void destroy( bool suppressCompletedDelegate = false );

ITweener Then( float duration, object target, InterpolateFunction interpolate = null, ObjectHandler onComplete = null );

void SetCallback( VoidHandler callback );

void SetSpeed( float speed );

bool IsCompleted();

ITweener Play( bool reverse );
}
}
