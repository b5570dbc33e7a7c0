/*
 * Top node of a store tree that also holds tree-wide state: one selected item and one item being
 * edited. It raises events for those and for every structural change below it. Nodes reach it
 * through Root and call SetSelectedItem or SetEditingItem, and the root swaps the reference, tells
 * the old and new nodes to raise property changes, then raises its own event. Collections and
 * directories report subtree changes through OnFileStoreChange. A root is built without a
 * placeholder, so it has children only once they are added.
 */
using System;

using DataApp.Shared.Engine.DataLocation.Container.Model;

using DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model.Events;

namespace DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model
{
	public class StoreTreeRoot : StoreTreeDirectory
	{
		// Fields
		private string _strTitle;
		private StoreTreeFile _fileSelected, _treeItemEditing;

		// Events
		private event FileChangeEventDelegate _evntSelectedFileChanged;

		public virtual string Title
		{
			get { return _strTitle; }
			set { _strTitle = value; }
		}

		/// <summary>
		/// Each public event wraps a private backing event through explicit accessors, with the
		/// root as sender when raised.
		/// </summary>
		public event FileChangeEventDelegate SelectedFileChanged
		{
			add { _evntSelectedFileChanged += value; }
			remove { _evntSelectedFileChanged -= value; }
		}

		private event FileChangeEventDelegate _evntBeginEdit;

		public event FileChangeEventDelegate BeginEdit
		{
			add { _evntBeginEdit += value; }
			remove { _evntBeginEdit -= value; }
		}

		private event FileChangeEventDelegate _evntEndEdit;

		public event FileChangeEventDelegate EndEdit
		{
			add { _evntEndEdit += value; }
			remove { _evntEndEdit -= value; }
		}

		private event FileStoreChangeEventDelegate _evntFileStoreChange;

		public event FileStoreChangeEventDelegate FileStoreChange
		{
			add { _evntFileStoreChange += value; }
			remove { _evntFileStoreChange -= value; }
		}

		// Methods
		public StoreTreeRoot() : base()
		{
		}

		protected virtual void OnSelectedFileChanged(StoreTreeFile item)
		{
			if (_evntSelectedFileChanged != null)
				_evntSelectedFileChanged(this, new FileChangeEventArgs(item));
		}

		protected virtual void OnBeginEdit(StoreTreeFile item)
		{
			if (_evntBeginEdit != null)
				_evntBeginEdit(this, new FileChangeEventArgs(item));
		}

		protected virtual void OnEndEdit(StoreTreeFile item)
		{
			if (_evntEndEdit != null)
				_evntEndEdit(this, new FileChangeEventArgs(item));
		}

		protected internal virtual void OnFileStoreChange(FileStoreChangeEventArgs.Action actChange, StoreTreeFile fileChanged)
		{
			if (_evntFileStoreChange != null)
				_evntFileStoreChange(this, new FileStoreChangeEventArgs(actChange, fileChanged));
		}

		protected internal virtual void OnFileStoreChange(FileStoreChangeEventArgs.Action actChange, string strName, StoreTreeFile fileChanged)
		{
			if (_evntFileStoreChange != null)
				_evntFileStoreChange(this, new FileStoreChangeEventArgs(actChange, strName, fileChanged));
		}

		public bool StopEdit()
		{
			// Setting IsEditing false routes back into SetEditingItem(null), which raises EndEdit;
			// returns true only when an edit was recorded.
			if (_treeItemEditing != null)
			{
				_treeItemEditing.IsEditing = false;
				return true;
			}

			return false;
		}

		internal bool IsItemSelected(StoreTreeFile fileSelected)
		{
			return ReferenceEquals(_fileSelected, fileSelected);
		}

		internal void SetSelectedItem(StoreTreeFile fileSelected)
		{
			// Compares by reference, so re-selecting the same item raises nothing.
			if (!ReferenceEquals(_fileSelected, fileSelected))
			{
				StoreTreeFile fileOld = _fileSelected;

				// The field is updated before the notifications, so bindings that re-query
				// IsSelected see the new state.
				_fileSelected = fileSelected;

				if (fileOld != null)
					fileOld.NotifyIsSelectedChanged();
				if (_fileSelected != null)
					_fileSelected.NotifyIsSelectedChanged();

				// Raised with null when the selection is cleared.
				OnSelectedFileChanged(_fileSelected);
			}
		}

		internal bool IsItemEditing(StoreTreeFile treeItemEditing)
		{
			return ReferenceEquals(_treeItemEditing, treeItemEditing);
		}

		internal void SetEditingItem(StoreTreeFile treeItemEditing)
		{
			// When switching items, EndEdit for the old one is raised before BeginEdit for the new
			// one, each before that node's IsEditing notification.
			if (!ReferenceEquals(_treeItemEditing, treeItemEditing))
			{
				StoreTreeFile fileOld = _treeItemEditing;
				_treeItemEditing = treeItemEditing;

				if (fileOld != null)
				{
					OnEndEdit(fileOld);
					fileOld.NotifyIsEditingChanged();
				}
				if (_treeItemEditing != null)
				{
					OnBeginEdit(_treeItemEditing);
					_treeItemEditing.NotifyIsEditingChanged();
				}
			}
		}

	}
}
