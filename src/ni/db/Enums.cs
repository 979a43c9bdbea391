/*
 * Column types, create-or-open mode, match restrictions and sort orders for queries.
 */
namespace ni.db
{
public enum ColumnType
{
String,
DateTime,
Integer,
Double,
BLOB
}

public enum DatabaseMode
{
Create,
Open
}

public enum Restriction
{
Equal,
EqualAndMore,
EqualAndLess
}

public enum SortOrder
{
Asc,
Desc
}
}
