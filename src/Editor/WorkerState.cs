/*
 * Per-worker component holding the work request being served, the base it belongs to, its
 * bindings, a cancel flag and a job speed function. The behavior tree nodes read and set these
 * fields.
 */
using App;
using Audio;
using EditorEvents;
using ni.game.logic.workqueue;

namespace Editor
{
	public class WorkerState : ComponentKey
	{
		public static readonly int index = ComponentMetaRegistry.Register(typeof(WorkerState)).GetIndex();
		public AddEntityToQueueEvent myWorkRequest;
		public WorkerBaseFeature myWorkerBaseFeature;
		public EntityBindings myGameObjectDescriptorComponent;
		public bool myIsCancelled = false;

		/// <summary>
		/// Leaves myJobSpeedCoeff alone; only Reset restores it.
		/// </summary>
		public void ClearWorkState()
		{
			myWorkRequest = null;
			myWorkerBaseFeature = null;
			myIsCancelled = false;
			myGameObjectDescriptorComponent = null;
		}

		public override void Reset()
		{
			ClearWorkState();
			// Restores the neutral speed coefficient of 1.
			myJobSpeedCoeff = () => 1f;
		}

		public FloatFunc myJobSpeedCoeff = () => 1f;
	}
}
