/*
 * Carries the tree item that a selection or edit event from a StoreTreeRoot refers to.
 */
namespace DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model.Events
{
	public class FileChangeEventArgs
	{
		// Fields
		private readonly StoreTreeFile _tItem;

		// Properties
		public StoreTreeFile Item
		{
			get { return _tItem; }
		}

		// Methods
		public FileChangeEventArgs(StoreTreeFile tItem)
		{
			_tItem = tItem;
		}
	}
}
