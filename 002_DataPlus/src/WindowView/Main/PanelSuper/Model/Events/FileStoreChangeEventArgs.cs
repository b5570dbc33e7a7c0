/*
 * Describes one change in a store tree: the kind of change, the node it affects and an optional
 * name. It is raised through the root's FileStoreChange event, and the two-argument constructor
 * leaves the name empty.
 */
using System;

namespace DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model.Events
{
	public class FileStoreChangeEventArgs : EventArgs
	{
		/// <summary>
		/// Expanding is the only action LocationItem acts on; it leads to a fetch of that
		/// directory's children.
		/// </summary>
		public enum Action { Added, Changeing, Changed, Deleting, Deleted, Expanding }

		// Fields
		private readonly Action _actChange;
		private readonly string _strName;
		private readonly StoreTreeFile _fileChanged;

		// Properties
		public Action Change
		{
			get { return _actChange; }
		}

		public StoreTreeFile File
		{
			get { return _fileChanged; }
		}

		public string Name
		{
			get { return _strName; }
		}

		// Methods
		public FileStoreChangeEventArgs(Action actChange, StoreTreeFile fileChanged) : this(actChange, string.Empty, fileChanged)
		{

		}

		/// <summary>
		/// The name is stored as given, and the root's three-argument OnFileStoreChange is what
		/// supplies it.
		/// </summary>
		public FileStoreChangeEventArgs(Action actChange, string strName, StoreTreeFile fileChanged)
		{
			_actChange = actChange;
			_fileChanged = fileChanged;

			_strName = strName;
		}
	}
}
