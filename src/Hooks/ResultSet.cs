using System.Collections.Generic;
using Contracts;

namespace Hooks
{
	/// <summary>
	/// Rows picked from a table. They stay in their table, so disposing frees nothing.
	/// </summary>
	internal class ResultSet : List<IRecord>, IResultSet
	{
		public void Dispose()
		{
		}
	}
}
