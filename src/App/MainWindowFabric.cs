/*
 * Supplies a factory for MeshAnimatorEditorWindow objects by passing true for both flags of the
 * BaseObjectFabric base.
 */
using Tweening;
using App;
using EditorEvents2;
using EditorWindows;
using ni.animation.mesh;
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.utils.str;
using ni;
using UnityEngine;

namespace App
{
	public class MainWindowFabric : BaseObjectFabric<MeshAnimatorEditorWindow>
	{
		public MainWindowFabric() : base(true, true)
		{
		}
	}
}
