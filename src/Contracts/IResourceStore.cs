/*
 * Declares the resource store contract and six event handler delegates, each taking a sender and a
 * specific event-args type. IResourceSet's events use two of these delegates, and the store's
 * LinkAdded and LinkDeleted use a third. The store registers property and resource types by name,
 * creates, loads and deletes resources, and finds them as IResourceSet results by property value,
 * by range or by merely having a property. Each find comes in plain, Live and Exact variants, and
 * each variant is keyed either by numeric property id or by name. The store also maps between
 * property names, ids, types, flags and display names, and keeps property and link restrictions
 * per resource type.
 */
using ni.db.resources;

namespace Contracts
{
public delegate void ItemEventHandler( object sender, ResourceEventArgs e );

public delegate void ListChangedHandler( object sender, ResourceIndexEventArgs e );

public delegate void StatusHandler( object sender, ResourceListEventArgs e );

public delegate void ChangeHandler( object sender, PropertyEventArgs e );

public delegate void ChangeHandlerTwo( object sender, LinkIndexEventArgs e );

public delegate void ResourceChangedHandler( object sender, LinkEventArgs e );

public interface IResourceStore
{
int RegisterPropType( string name, PropType type );

/// <summary>
/// flags are PropTypeFlags, whose values are powers of two, so DirectedLink (4) and CascadeDelete
/// (8) combine with | into 12.
/// </summary>
int RegisterPropType( string name, PropType type, PropTypeFlags flags );

/// <summary>
/// Takes several names with one shared PropType and returns no ids; callers that need the ids look
/// them up afterwards with GetPropId.
/// </summary>
void RegisterPropTypes( string[] names, PropType type );

int RegisterResourceType( string name, string displayName );

int RegisterResourceType( string name, string displayName, ResourceTypeFlags flags );

void RenameResourceType( string oldName, string newName );

string GetResourceTypeDisplayName( string name );

ResourceTypeFlags GetResourceTypeFlags( string name );

void DeleteResource( int resourceId );

IResourceRecord NewResource( string type );

IResourceRecord NewResourceTransient( string type );

IResourceRecord BeginNewResource( string type );

IResourceRecord LoadResource( int resourceId );

IResourceSet FindResources( string type, int propId, object value );

IResourceSet FindResources( string type, string propName, object value );

IResourceSet FindResourcesLive( string type, int propId, object value );

IResourceSet FindResourcesLive( string type, string propName, object value );

IResourceSet FindResourcesExact( string type, int propId, object value );

IResourceSet FindResourcesExact( string type, string propName, object value );

IResourceSet FindResourcesInRange( string type, int propId, object from, object to );

IResourceSet FindResourcesInRange( string type, string propName, object from, object to );

IResourceSet FindResourcesInRangeLive( string type, int propId, object from, object to );

IResourceSet FindResourcesInRangeLive( string type, string propName, object from, object to );

IResourceSet FindResourcesInRangeExact( string type, int propId, object from, object to );

IResourceSet FindResourcesInRangeExact( string type, string propName, object from, object to );

IResourceSet FindResourcesWithProp( string type, int propId );

IResourceSet FindResourcesWithProp( string type, string propName );

IResourceSet FindResourcesWithPropLive( string type, int propId );

IResourceSet FindResourcesWithPropLive( string type, string propName );

IResourceSet FindResourcesWithPropExact( string type, int propId );

IResourceSet FindResourcesWithPropExact( string type, string propName );

IResourceSet GetAllResources( string type );

IResourceSet GetAllResourcesLive( string type );

IResourceSet EmptyResourceList
{
get;
}

IResourceRecord FindUniqueResource( string type, int propId, object value );

IResourceRecord FindUniqueResource( string type, string propName, object value );

int GetPropId( string name );

string GetPropName( int propId );

PropTypeFlags GetPropTypeFlags( int propId );

PropType GetPropType( int propId );

/// <summary>
/// Overloaded on id and on name, matching the two ways IResourceRecord addresses properties.
/// </summary>
PropType GetPropType( string name );

void AddPropRestriction( string type, int propId );

void RemovePropRestriction( string type, int propId );

bool IsReady();

bool HasResourceTypes( string[] types );

bool HasPropTypes( string[] names );

void RegisterLinkRestriction( string fromType, int propId, string toType, int minCount, int maxCount );

void SetPropDisplayName( int propId, string displayName );

void SetPropDisplayName( int propId, string displayName, string reverseDisplayName );

string GetPropDisplayName( int propId );

event ResourceChangedHandler LinkAdded;

event ResourceChangedHandler LinkDeleted;
}
}
