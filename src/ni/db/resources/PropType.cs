/*
 * Property value types, plus property and resource type flags whose values are powers of two.
 */
namespace ni.db.resources
{
public enum PropType
{
Int,
String,
Date,
Link,
Blob,
Double,
LongString,
Last
};

public enum PropTypeFlags
{
Normal = 0,
Internal = 1,
ContactAccount = 2,
DirectedLink = 4,
CascadeDelete = 8,
CountUnread = 16,
};

public enum ResourceTypeFlags
{
Normal = 0,
Internal = 1,
ResourceContainer = 2,
NoIndex = 4,
};
}
