/*
 * Reserved property ids just below int.MaxValue, counting down from 2147483646.
 */
namespace ni.db.resources
{
public enum ResourceProps
{
PROP_TYPE = 2147483646,
PROP_DISPLAYNAME = 2147483645,
PROP_ID = 2147483644
}
}
