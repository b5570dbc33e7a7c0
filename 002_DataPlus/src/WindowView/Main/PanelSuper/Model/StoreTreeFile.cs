/*
 * Represents one node of the store tree, holding a snapshot of a FileRecord's name, size, times
 * and attributes, plus a link to its parent directory. Selection and edit state are kept by the
 * StoreTreeRoot found by walking up the parents, not by the node. IsSelected and IsEditing query
 * and update that root, and it calls back NotifyIsSelectedChanged or NotifyIsEditingChanged so
 * bindings refresh. Paths are built from ancestor names, excluding the root. A node with no root
 * reports false and ignores writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using DataApp.Shared.Engine.DataLocation.Container.Model;

using WelmeLio.Core.Common;

using DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model.Events;

namespace DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model
{
	public class StoreTreeFile : NotificationObject, IComparable
	{
		// Fields
		public static StoreTreeFile Empty = new StoreTreeFile();
		private StoreTreeDirectory _objParent;
		private readonly string _strName = string.Empty;
		private readonly string _strExtension = string.Empty;
		private readonly long _lnSize;
		private readonly DateTime _dtCreationTime = DateTime.MinValue, _dtLastAccessTime = DateTime.MinValue, _dtLastWriteTime = DateTime.MinValue;
		private readonly FileAttributes _faAttributes;

		// Properties
		public StoreTreeDirectory Parent
		{
			get { return _objParent; }
		}

		public StoreTreeRoot Root
		{
			get
			{
				// A directory starts from itself, so a root returns itself; a file starts from its
				// parent.
				StoreTreeDirectory objSTD = this as StoreTreeDirectory ?? _objParent;
				while (objSTD?._objParent != null)
					objSTD = objSTD._objParent;

				// Null when the topmost ancestor is not a StoreTreeRoot, as with a node that is
				// not attached.
				return objSTD as StoreTreeRoot;
			}
		}

		public string Name
		{
			get { return _strName; }
		}

		public string Extension
		{
			get { return _strExtension; }
		}

		public long Size
		{
			get { return _lnSize; }
		}

		public DateTime CreationTime
		{
			get { return _dtCreationTime; }
		}

		public DateTime LastAccessTime
		{
			get { return _dtLastAccessTime; }
		}

		public DateTime LastWriteTime
		{
			get { return _dtLastWriteTime; }
		}

		public virtual FileAttributes Attributes
		{
			get { return _faAttributes; }
		}

		public bool IsDirectory
		{
			get { return (this is StoreTreeDirectory); }
		}

		public string FullPath
		{
			get { return GetPath(); }
		}

		public string FullName
		{
			get { return GetFullName(true); }
		}

		public bool IsSelected
		{
			get
			{
				StoreTreeRoot objSTR = Root;
				return objSTR != null && objSTR.IsItemSelected(this);
			}
			set
			{
				StoreTreeRoot objSTR = Root;
				if (objSTR != null)
					objSTR.SetSelectedItem(value ? this : null);
			}
		}

		public bool IsEditing
		{
			get
			{
				StoreTreeRoot objSTR = Root;
				return objSTR != null && objSTR.IsItemEditing(this);
			}
			set
			{
				StoreTreeRoot objSTR = Root;
				if (objSTR != null)
					objSTR.SetEditingItem(value ? this : null);
			}
		}

		/// <summary>
		/// StoreTreeFileCollection sets this when the node is added and clears it on removal or
		/// clear.
		/// </summary>
		internal StoreTreeDirectory _Parent
		{
			get { return _objParent; }
			set { _objParent = value; }
		}

		// Methods
		protected StoreTreeFile()
		{
		}

		protected internal StoreTreeFile(FileRecord fileCopy)
		{
			_strName = fileCopy.Name;
			// Includes the leading dot, so "report.pdf" gives ".pdf"; a name without an extension
			// gives an empty string.
			_strExtension = Path.GetExtension(_strName);
			_lnSize = fileCopy.Size;
			_dtCreationTime = fileCopy.CreationTime;
			_dtLastAccessTime = fileCopy.LastAccessTime;
			_dtLastWriteTime = fileCopy.LastWriteTime;
			_faAttributes = fileCopy.Attributes;
		}

		public int CompareTo(object obj)
		{
			// Throws InvalidCastException for an argument that is not a StoreTreeFile, and
			// compares by name only, without the directory-first rule of TreeFileComparer.
			return Compare(this, (StoreTreeFile)obj);
		}

		public static int Compare(StoreTreeFile fileOne, StoreTreeFile fileTwo)
		{
			return string.Compare(fileOne._strName, fileTwo._strName, StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>
		/// Keeps the parent path and swaps in the new name, so file "b.txt" under directory a
		/// renamed to "c.txt" gives "a" + separator + "c.txt".
		/// </summary>
		public string MakeRenamePath(string newName)
		{
			StringBuilder sbRet = new StringBuilder();
			AddRootPath(sbRet);

			if (sbRet.Length > 0)
				sbRet.Append(Path.DirectorySeparatorChar);
			sbRet.Append(newName);

			return sbRet.ToString();
		}

		/// <summary>
		/// Returns only the parent's path without this node's name, which is empty for items
		/// directly under the root.
		/// </summary>
		public string GetPath()
		{
			StringBuilder sbRet = new StringBuilder();
			AddRootPath(sbRet);

			return sbRet.ToString();
		}

		/// <summary>
		/// With bDirAsFile false, a directory gets a trailing separator, so "a/docs" becomes
		/// "a/docs/"; FullName passes true.
		/// </summary>
		public string GetFullName(bool bDirAsFile)
		{
			StringBuilder sbRet = new StringBuilder();
			AddRootPath(sbRet);

			if (sbRet.Length > 0)
				sbRet.Append(Path.DirectorySeparatorChar);
			sbRet.Append(Name);

			if ((this is StoreTreeDirectory) && !bDirAsFile)
				sbRet.Append(Path.DirectorySeparatorChar);

			return sbRet.ToString();
		}

		protected void FireFileChangeEvent(FileStoreChangeEventArgs.Action actChange, StoreTreeFile fileChanged)
		{
			// Does nothing when the node has no root.
			Root?.OnFileStoreChange(actChange, fileChanged);
		}

		internal void NotifyIsSelectedChanged()
		{
			RaisePropertyChanged("IsSelected");
		}

		internal void NotifyIsEditingChanged()
		{
			RaisePropertyChanged("IsEditing");
		}

		private void AddRootPath(StringBuilder sbRet)
		{
			Stack<string> stackNames = new Stack<string>();

			// Example: for file c in b in a under the root, b and then a are pushed and the root
			// is skipped, so popping yields "a", then separator, then "b".
			StoreTreeDirectory objCurr = Parent;
			while (objCurr != null)
			{
				if (!objCurr.IsRoot)
					stackNames.Push(objCurr.Name);
				objCurr = objCurr.Parent;
			}

			while (stackNames.Count > 0)
			{
				if (sbRet.Length > 0)
					sbRet.Append(Path.DirectorySeparatorChar);

				sbRet.Append(stackNames.Pop());
			}
		}
	}
}
