/*
 * Returns a new array of fifteen time strings on each call; some repeat, such as 01:53 and 02:02.
 */
namespace Tweening
{
	public static class TimeStrings
	{
		public static string[] GetTimes()
		{
			return new string[]
			{
				"00:56",
				"01:56",
				"00:59",
				"01:53",
				"01:04",
				"01:37",
				"01:41",
				"01:53",
				"00:48",
				"02:03",
				"02:02",
				"02:38",
				"00:51",
				"01:49",
				"02:02"
			};
		}
	}
}
