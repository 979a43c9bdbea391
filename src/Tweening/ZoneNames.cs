/*
 * Builds a Str array of fifteen zone names on each call, with Lobby0 first.
 */
using Str = ni.utils.str.Str;

namespace Tweening
{
public static class ZoneNames
{
	public static Str[] GetZoneNames()
	{
		// The index equals the zone number only up to zone10; index 11 holds zone12.
		return new Str[]
		{
			Str.create("Lobby0"),
			Str.create("zone01"),
			Str.create("zone02"),
			Str.create("zone03"),
			Str.create("zone04"),
			Str.create("zone05"),
			Str.create("zone06"),
			Str.create("zone07"),
			Str.create("zone08"),
			Str.create("zone09"),
			Str.create("zone10"),
			Str.create("zone12"),
			Str.create("zone13"),
			Str.create("zone14"),
			Str.create("zone16")
		};
	}
}
}
