/*
 * Returns a new array of eight art names on each call.
 */
namespace Tweening
{
	public static class ArtNames
	{
		public static string[] GetArtNames()
		{
			return new string[]
			{
				"Art_1",
				"Art_2",
				"Art_3",
				"Art_4",
				"Art_5",
				"Art_6",
				"Art_7",
				"Art_8"
			};
		}
	}
}
