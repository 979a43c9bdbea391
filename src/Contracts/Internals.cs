/*
 * Declares storage contracts visible only inside this assembly. A provider loads a Hooks.IndexKey
 * by key, or a default one. An index is opened, locked, navigated with First, Last, Current and
 * Next, selected into IdCollection lists, and flushed. A finder connects and opens collections by
 * name and TableStructure, and each collection holds columns and named indexes and refers back to
 * its finder.
 */
using System.Collections;
using ni.db;

namespace Contracts
{
internal interface IResourceProvider
{
Hooks.IndexKey LoadAsset( object key );

Hooks.IndexKey LoadDefault();
}

internal interface IDatabaseCommands
{
void Open();

void Close();

void Lock();

void Unlock();

Hooks.IndexKey First();

Hooks.IndexKey Last();

Hooks.IndexKey Current();

void SelectRange( Collections.IdCollection list, Hooks.IndexKey from, Hooks.IndexKey to );

void SelectSorted( Collections.IdCollection list, Hooks.IndexKey from, IComparer comparer );

void SelectAll( Collections.IdCollection list );

Hooks.IndexKey Next( Hooks.IndexKey item );

int Count
{
get;
}

int Capacity
{
get;
}

int Find( object key, int start );

void Insert( Hooks.IndexKey item, int index );

void Flush();

string Name
{
get;
}

string FileName
{
get;
}

string IndexName
{
get;
}

void Clear();

int Version
{
get;
}
}

internal interface IResourceFinder
{
IResourceCollection OpenCollection( string name, TableStructure structure );

string ConnectionString
{
get;
}

string DatabaseName
{
get;
}

int Version
{
get;
}

void Close();

void Connect();
}

internal interface IResourceCollection
{
void AddColumn( ColumnBase column );

ColumnBase GetColumn( string name );

/// <summary>
/// An index is attached under a name and is detached by passing the same name and instance to
/// RemoveIndex.
/// </summary>
void AddIndex( string name, IDatabaseCommands index );

void RemoveIndex( string name, IDatabaseCommands index );

ArrayList GetColumns();

string Name
{
get;
}

IResourceFinder Finder
{
get;
}

int Count
{
get;
}

DatabaseMode Mode
{
get;
}
}
}
