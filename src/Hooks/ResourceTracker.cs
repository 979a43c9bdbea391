using System.Collections.Generic;
using Contracts;

namespace Hooks
{
	/// <summary>
	/// The resource objects in use, one per ID, so that all holders of a resource share its cached properties
	/// and links. A released resource leaves it and is loaded afresh when it is asked for again.
	/// </summary>
	internal static class ResourceTracker {
		private static Dictionary<int, Resource> _resources = new Dictionary<int, Resource>();

		internal static Resource Find(int resID) {
			Resource res;
			_resources.TryGetValue(resID, out res);
			return res;
		}

		internal static void Track(Resource res) {
			_resources[res.Id] = res;
		}

		internal static void Untrack(IResourceRecord res) {
			_resources.Remove(res.Id);
		}

		internal static void Clear() {
			_resources.Clear();
		}
	}
}
