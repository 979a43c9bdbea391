using System;
using Hooks;

namespace ni.events
{
/*
* Delegate to declare an event handler that listens for events of type T.
*/
public delegate void EventCallback<T>( T anEvent ) where T : AbstractEvent;

/*
* Delegate to declare an event handler that listens for particular events.
*/
public delegate void HookHandler();

/**
* Base interface for holder of EventCallBack
*/
internal interface IEventCallbackHolder<T> where T : AbstractEvent
{
/*
* Determines that callback and holder saves is valid
*/
bool isAlive();


void invoke( T evt );

/// <summary>
/// Compares the holder against a ulong id rather than against another holder.
/// </summary>
bool equals( ulong id );
}

public interface IListenerHolder
{
void listen();

void unlisten();
}
}
