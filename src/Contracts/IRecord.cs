/*
 * Declares a disposable result set indexed by position, and a record whose columns are read by
 * name through typed getters, set, saved or deleted.
 */
using System;
using System.Collections;
using System.IO;

namespace Contracts
{
public interface IResultSet : ICollection, IEnumerable, IDisposable
{
IRecord this[ int index ]
{
get;
}
}

public interface IRecord
{
object Get( string column );

void Set( string column, object value );

string GetString( string column );

int GetInt( string column );

Stream GetBlob( string column );

double GetDouble( string column );

DateTime GetDate( string column );

void Save();

void Delete();
}
}
