/*
 * Declares indexed collection contracts: a minimal size and get pair, and a fuller one that adds
 * search, capacity, emptiness, an indexer and copying into a List.
 */
using System.Collections.Generic;

namespace Collections
{
public interface IHasFlag
{
bool HasFlag();
}

public interface IIndexedCollection<T>
{
int size();

T get( int index );
}

public interface IGenericIndexed<T>
{
bool Contains( T item );

int IndexOf( T item );

T get( int index );

int size();

int Capacity();

bool HasIndex( int index );

bool IsEmpty();

T this[ int index ]
{
get;
}

List<T> CopyTo( List<T> target );
}
}
