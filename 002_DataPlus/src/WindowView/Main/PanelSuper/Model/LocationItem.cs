/*
 * Wraps one location as a list item and, while it belongs to a collection, owns a file tree for it
 * and listens to the location's device monitor. Setting Parent attaches and detaches the item. It
 * unhooks any old tree and monitor, and for a non-null parent it builds a fresh StoreTreeRoot,
 * subscribes to its events and to the monitor, then asks the owning panel to fetch the top level
 * with an empty path. Expanding a directory in the tree comes back here to fetch that folder, and
 * monitor changes ask the panel to flag a refresh. Edit events from the tree are mirrored into
 * ItemEditing and NameEditing for binding.
 */
using System.Collections.Generic;

using DataApp.Shared.Engine.DataLocation.Location.Interface;
using DataApp.Shared.Engine.DataLocation.Monitor.Interface;

using DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model.Events;

namespace DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model
{
	public class LocationItem : WelmeLio.Core.MVVM.ViewModel.BoundTypes.ItemList<ILocation>
	{
		// Fields
		private StoreTreeRoot _treeRoot;
		private LocationItemCollection _parent;
		private IDeviceMonitor _deviceMonitor;
		private StoreTreeFile _itemEditing;
		private string _nameEditing;
		private bool _expanded;

		// Properties
		public ILocation Location
		{
			get { return Model; }
		}

		public StoreTreeRoot FileTree
		{
			get { return _treeRoot; }
		}

		public bool Expanded
		{
			get { return _expanded; }
			set { SetAndNotify(ref _expanded, value, "Expanded"); }
		}

		public bool HasChanges
		{
			get { return _deviceMonitor != null && _deviceMonitor.HasChanges; }
		}

		internal LocationItemCollection Parent
		{
			get { return _parent; }
			set
			{
				// Assigning the same collection again does nothing, so the tree is not rebuilt and
				// nothing is refetched.
				if (!Equals(_parent, value))
				{
					if (_deviceMonitor != null)
					{
						_deviceMonitor.ChangeDetected -= _deviceMonitor_ChangeDetected;
						_deviceMonitor = null;
					}

					if (_treeRoot != null)
					{
						_treeRoot.SelectedFileChanged -= _treeRoot_SelectedFileChanged;
						_treeRoot.FileStoreChange -= _treeRoot_FileStoreChange;
						_treeRoot.BeginEdit -= _treeRoot_BeginEdit;
						_treeRoot.EndEdit -= _treeRoot_EndEdit;
						_treeRoot = null;
					}

					_parent = value;
					if (_parent != null)
					{
						// A re-attached item always starts with a new, empty tree, because the old
						// one was dropped above.
						_treeRoot = new StoreTreeRoot();
						_treeRoot.FileStoreChange += _treeRoot_FileStoreChange;
						_treeRoot.SelectedFileChanged += _treeRoot_SelectedFileChanged;
						_treeRoot.BeginEdit += _treeRoot_BeginEdit;
						_treeRoot.EndEdit += _treeRoot_EndEdit;

						// Location.Monitor must not be null here, since the handler is attached
						// without a check.
						_deviceMonitor = Location.Monitor;
						_deviceMonitor.ChangeDetected += _deviceMonitor_ChangeDetected;

						_parent.Owner.StartFetchItems(this, string.Empty);
					}
				}
			}
		}

		public StoreTreeFile ItemEditing
		{
			get { return _itemEditing; }
			set
			{
				SetAndNotify(ref _itemEditing, value, "ItemEditing");
				// Starts the edited text from the item's current name, or sets null when editing
				// ends.
				NameEditing = _itemEditing?.Name;
			}
		}

		public string NameEditing
		{
			get { return _nameEditing; }
			set { SetAndNotify(ref _nameEditing, value, "NameEditing"); }
		}

		// Methods
		public LocationItem(ILocation location) : base(location)
		{
		}

		public List<string> GetChangedFolders()
		{
			// Returns null while no collection is attached.
			return _deviceMonitor?.GetChangedFolders();
		}

		public void CancelEdit()
		{
			// Only valid while attached, because _treeRoot is null otherwise; ending the edit
			// makes the root raise EndEdit, which clears ItemEditing through the handler below.
			_treeRoot.StopEdit();
		}

		// Private
		private void _treeRoot_SelectedFileChanged(StoreTreeRoot sender, FileChangeEventArgs args)
		{
		}

		private void _treeRoot_BeginEdit(StoreTreeRoot sender, FileChangeEventArgs args)
		{
			ItemEditing = args.Item;
		}

		private void _treeRoot_EndEdit(StoreTreeRoot sender, FileChangeEventArgs args)
		{
			// When the root switches edits from one item to another, it raises EndEdit before
			// BeginEdit, so this clear is immediately followed by the new ItemEditing.
			if (_itemEditing != null)
				ItemEditing = null;
		}

		private void _treeRoot_FileStoreChange(object sender, FileStoreChangeEventArgs fcaInfo)
		{
			// The path is relative to the root with no trailing separator, for example "a/b" for
			// directory b inside a (using the platform separator).
			if (fcaInfo.Change == FileStoreChangeEventArgs.Action.Expanding)
				_parent.Owner.StartFetchItems(this, fcaInfo.File.FullName);
		}

		private void _deviceMonitor_ChangeDetected(object sender, System.EventArgs e)
		{
			// The null check covers a change that arrives while no parent is set.
			_parent?.Owner.FlagLocationRefresh();
		}
	}
}
