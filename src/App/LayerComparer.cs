/*
 * Orders entities by the sort index of their ObjectTransform, smallest first;
 * ObjectTransform.myDecorComparator is an instance of it. Both entities must carry that component,
 * and equal indexes return 0.
 */
using System.Collections.Generic;
using EditorEvents;
using Editor;
namespace App
{
	public class LayerComparer : IComparer<ForwardingEntity>
	{
		
		public int Compare(ForwardingEntity baseEntity1, ForwardingEntity baseEntity2)
		{
			var transform1 = baseEntity1.GetComponent<ObjectTransform>(ObjectTransform.index);
			var transform2 = baseEntity2.GetComponent<ObjectTransform>(ObjectTransform.index);
			if (transform1.GetSortIndex() > transform2.GetSortIndex())
				return 1;
			if (transform1.GetSortIndex() < transform2.GetSortIndex())
				return -1;
			return 0;

		}
	}
}
