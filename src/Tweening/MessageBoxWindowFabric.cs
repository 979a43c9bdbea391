/*
 * Specializes BaseObjectFabric for MessageBoxWindow, passing false and true to the base
 * constructor.
 */
using ni.game.based;
using EditorPanels;

namespace Tweening {
	public class MessageBoxWindowFabric : BaseObjectFabric<MessageBoxWindow> {
		public MessageBoxWindowFabric() : base(false, true) {
		}
	}
}
