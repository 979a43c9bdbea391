using System.Collections.Generic;

namespace Collections
{
public interface IHasFlag
{
bool HasFlag();
}

public interface IIndexedCollection<T>
{
int Count
{
get;
}

T this[ int index ]
{
get;
}
}

public interface IGenericIndexed<T>
{
bool Contains( T item );

int IndexOf( T item );

T Get( int index );

int Count();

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
