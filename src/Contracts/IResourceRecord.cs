/*
 * Declares a stored resource record with an Id, a type given by name and id, a settable display
 * name and a property list, plus the list and field-info contracts behind those properties.
 * Property operations come in pairs, one keyed by property name and one by numeric property id.
 * They set, remove and test values and read them as object, string, int, date, double, blob
 * stream, text or linked record. Links to other records are added, removed and tested, and are
 * queried into IResourceSet results as plain, ordered, directed or reverse links, each query also
 * taking a resource type string.
 */
using System;
using System.Collections;
using System.IO;
using ni.db.resources;

namespace Contracts
{
public interface IResourceRecord
{
int Id
{
get;
}

string TypeName
{
get;
}

int TypeId
{
get;
}

string DisplayName
{
get;
set;
}

/// <summary>
/// Properties is an IRecordList, which offers only a Count and a non-generic enumerator.
/// </summary>
IRecordList Properties
{
get;
}

void SetPropertyByName( string propName, object value );

void SetPropertyById( int propId, object value );

void RemovePropertyByName( string propName );

void RemovePropertyById( int propId );

void AddLinkByName( string propName, IResourceRecord target );

void AddLinkById( int propId, IResourceRecord target );

void RemoveLinkByName( string propName, IResourceRecord target );

void RemoveLinkById( int propId, IResourceRecord target );

object GetValueById( int propId );

object GetValueByName( string propName );

string GetStringByName( string propName );

string GetStringById( int propId );

int GetIntByName( string propName );

int GetIntById( int propId );

DateTime GetDateByName( string propName );

DateTime GetDateById( int propId );

double GetDoubleByName( string propName );

double GetDoubleById( int propId );

Stream GetBlobByName( string propName );

Stream GetBlobById( int propId );

IResourceRecord GetLinkByName( string propName );

IResourceRecord GetLinkById( int propId );

string GetTextByName( string propName );

string GetTextById( int propId );

IResourceSet QueryLinksByName( string resourceType, string propName );

IResourceSet QueryLinksById( string resourceType, int propId );

IResourceSet QueryLinksOrderedByName( string resourceType, string propName );

IResourceSet QueryLinksOrderedById( string resourceType, int propId );

IResourceSet QueryDirectedLinksByName( string resourceType, string propName );

IResourceSet QueryDirectedLinksById( string resourceType, int propId );

IResourceSet QueryDirectedLinksOrderedByName( string resourceType, string propName );

IResourceSet QueryDirectedLinksOrderedById( string resourceType, int propId );

IResourceSet QueryReverseLinksByName( string resourceType, string propName );

IResourceSet QueryReverseLinksById( string resourceType, int propId );

IResourceSet QueryReverseLinksOrderedByName( string resourceType, string propName );

IResourceSet QueryReverseLinksOrderedById( string resourceType, int propId );

/// <summary>
/// Returns the link property ids in a non-generic ArrayList, so callers cast each element
/// themselves.
/// </summary>
ArrayList GetLinkPropertyIds();

bool HasValueByName( string propName );

bool HasValueById( int propId );

bool ContainsLinkByName( string propName, IResourceRecord target );

bool ContainsLinkById( int propId, IResourceRecord target );

void Delete();

void Save();

void Release();

IResourceSet AllLinks();

IResourceSet DirectedLinks();
}

public interface IRecordList
{
int Count
{
get;
}

IEnumerator GetEnumerator();
}

public interface IFieldInfo
{
string Name
{
get;
}

int Id
{
get;
}

/// <summary>
/// A ni.db.resources.PropType: Int, String, Date, Link, Blob, Double, LongString or Last.
/// </summary>
PropType Type
{
get;
}

object Value
{
get;
}
}
}
