/*
 * Holds one directory's children, sorted by TreeFileComparer. It counts files and subdirectories,
 * sets each child's parent link and reports Added, Deleting and Deleted to the tree's root.
 * Removing or clearing a directory clears that directory's own children first, so the whole
 * subtree is unlinked and its counts are reset level by level.
 */
using WelmeLio.Core.MVVM.ViewModel;

using DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model.Events;
using DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model.Mapper;

namespace DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model
{
	public class StoreTreeFileCollection : BoundCollection<StoreTreeFile>
	{
		// Fields
		private readonly StoreTreeDirectory _dirOwner;
		private int _nFileCount, _nDirCount;

		// Properties
		public int FileCount
		{
			get { return _nFileCount; }
		}

		public int DirectoryCount
		{
			get { return _nDirCount; }
		}

		private StoreTreeRoot Root
		{
			get
			{
				StoreTreeRoot objRet = null;
				if (_dirOwner != null)
					objRet = _dirOwner.Root;

				return objRet;
			}
		}

		// Methods
		internal StoreTreeFileCollection(StoreTreeDirectory dirOwner)
		{
			_dirOwner = dirOwner;

			SortComparer = new TreeFileComparer();
		}

		public StoreTreeFile Find(string name)
		{
			// Matches ordinally ignoring case, so "A.TXT" finds "a.txt", unlike the culture-based
			// sort order.
			return Find(item => string.Equals(item.Name, name, System.StringComparison.OrdinalIgnoreCase));
		}

		protected override void OnItemAdded(StoreTreeFile tModelView)
		{
			// The Empty placeholder is not a directory, so a fresh directory reports FileCount 1
			// until it is expanded.
			if (tModelView.IsDirectory)
				++_nDirCount;
			else
				++_nFileCount;

			// The parent link is set before Added is raised, so handlers can already read the
			// node's full path.
			tModelView._Parent = _dirOwner;
			FireFileChangeEvent(FileStoreChangeEventArgs.Action.Added, tModelView);

			base.OnItemAdded(tModelView);
		}

		protected override void OnItemRemoving(StoreTreeFile tModelView)
		{
			StoreTreeDirectory objDir = tModelView as StoreTreeDirectory;
			// Deleting is raised before the subtree is cleared, and Deleted after it, both while
			// the parent link is still set.
			FireFileChangeEvent(FileStoreChangeEventArgs.Action.Deleting, tModelView);

			if (objDir != null)
			{
				objDir.Files.Clear();

				--_nDirCount;
			}
			else
				--_nFileCount;
			FireFileChangeEvent(FileStoreChangeEventArgs.Action.Deleted, tModelView);

			tModelView._Parent = null;

			base.OnItemRemoving(tModelView);
		}

		protected override void OnListClearing()
		{
			StoreTreeDirectory dirSub;
			// Unlike single removal, clearing only unlinks children and recurses; it raises no
			// Deleting or Deleted events.
			for (int i = 0; i < Count; ++i)
			{
				StoreTreeFile objCurr = this[i];

				dirSub = objCurr as StoreTreeDirectory;
				if (dirSub != null)
					dirSub.Files.Clear();
				objCurr._Parent = null;
			}

			_nDirCount = _nFileCount = 0;
			base.OnListClearing();
		}

		private void FireFileChangeEvent(FileStoreChangeEventArgs.Action actChange, StoreTreeFile fileChanged)
		{
			Root?.OnFileStoreChange(actChange, fileChanged);
		}
	}
}
