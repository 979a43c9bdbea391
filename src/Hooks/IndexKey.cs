namespace Hooks
{
	/// <summary>
	/// A column value as an index keeps it: read back by a column's codec, or made by a column's key factory.
	/// </summary>
	internal abstract class IndexKey
	{
		public abstract object GetValue();
	}
}
