/*
 * Declares a disposable, enumerable set of resource records. The set can be indexed, searched by
 * record or id, combined with another set through Intersect, Union and Minus, sorted by one or
 * several properties and refreshed. It can also be observed through added, deleting and changed
 * events.
 */
using System;
using System.Collections;

namespace Contracts
{
public interface IResourceSet : IDisposable, IEnumerable
{
void SetImmutable( bool value );

int Count
{
get;
}

IResourceRecord this[ int index ]
{
get;
}

ICollection Keys
{
get;
}

int IndexOf( IResourceRecord resource );

int IndexOf( int resourceId );

string SortPropName
{
get;
}

int[] SortPropIds
{
get;
}

int[] ResourceIds
{
get;
}

bool IsEmpty
{
get;
}

IResourceSet Intersect( IResourceSet other );

IResourceSet Union( IResourceSet other );

IResourceSet Minus( IResourceSet other );

bool HasType( string type );

bool ContainsId( int resourceId );

bool HasProp( string propName );

bool HasProp( int propId );

bool AllOfType( string type );

string GetPropText( int index, string propName );

string GetPropText( int index, int propId );

bool HasPropValue( int index, string propName );

bool HasPropValue( int index, int propId );

void Sort( string propName );

void Sort( string propName, bool descending );

void Sort( int[] propIds, bool descending );

/// <summary>
/// Gives each sort property id its own descending flag, where the previous overload applies one
/// flag to all of them.
/// </summary>
void Sort( int[] propIds, bool[] descending );

void Refresh();

event ListChangedHandler ResourceAdded;

event ListChangedHandler ResourceDeleting;

event ChangeHandlerTwo ResourceChanged;
}
}
