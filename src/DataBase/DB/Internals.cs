using System.Collections;
using ni.db;

namespace Contracts
{
internal interface IResourceProvider
{
Hooks.tb LoadAsset( object key );

Hooks.tb LoadDefault();
}

internal interface IDatabaseCommands
{
void Open();

void Close();

void Lock();

void Unlock();

Hooks.tb First();

Hooks.tb Last();

Hooks.tb Current();

void SelectRange( Collections.g list, Hooks.tb from, Hooks.tb to );

void SelectSorted( Collections.g list, Hooks.tb from, IComparer comparer );

void SelectAll( Collections.g list );

Hooks.tb Next( Hooks.tb item );

int Count
{
get;
}

int Capacity
{
get;
}

int Find( object key, int start );

void Insert( Hooks.tb item, int index );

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
IResourceCollection OpenCollection( string name, Q query );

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
