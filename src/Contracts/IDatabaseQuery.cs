/*
 * Declares the database contracts. IDatabaseTable connects to and closes a named database and
 * opens tables by name as IDatabaseQuery objects. Those objects run statements, select rows into
 * IResultSet results by value, range, join or all rows, find a first record, and group work
 * between Begin and Commit.
 */
using System;
using System.Collections;
using ni.db;

namespace Contracts
{
public interface IDatabaseTable
{
IDatabaseQuery OpenTable( string name );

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

// interface to request data from particular resource
public interface IDatabaseQuery
{
void Execute( string query, object value );

IResultSet SelectOrdered( string column, object value, SortOrder order, Restriction restriction );

IResultSet SelectRange( string column, object from, object to, SortOrder order );

IResultSet SelectJoined( string column, object value, string secondColumn, object secondValue, object key );

IResultSet SelectAll( string column, SortOrder order );

IResultSet SelectWhere( string column, object value, string secondColumn, object secondValue );

ArrayList GetTables();

int TableCount
{
get;
}

void Begin();

int RowCount();

IRecord FindFirst( string column, object value );

void Commit();

bool IsOpen
{
get;
}

DatabaseMode Mode
{
get;
}
}
}
