/*
 * Represents a directory node in a lazily loaded store tree. A directory built from a record
 * starts with the shared Empty placeholder as its only child. Expanding it for the first time
 * removes the placeholder and raises Expanding through the root so that the owner can fetch the
 * real children. The protected parameterless constructor, which StoreTreeRoot uses, adds no
 * placeholder. FromPath walks child names one segment at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using DataApp.Shared.Engine.DataLocation.Container.Model;

using DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model.Events;

namespace DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model
{
	public class StoreTreeDirectory : StoreTreeFile
	{
		// Fields
		public static char[] PathSeparators = new char[] {Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar};
		private readonly StoreTreeFileCollection _fcChildren;
		private bool _isExpanded;

		// Properties
		public StoreTreeFileCollection Files
		{
			get { return _fcChildren; }
		}

		public bool IsRoot
		{
			get { return (this is StoreTreeRoot); }
		}

		public bool IsExpanded
		{
			get { return _isExpanded; }
			set
			{
				// Acts only when the value actually changes, and only when expanding, not
				// collapsing.
				if (SetAndNotify(ref _isExpanded, value, "IsExpanded"))
				{
					// DetectPlaceHolder already removes the placeholder, and the event fires only
					// that once, so expanding again after children have arrived does not refetch.
					if (_isExpanded && DetectPlaceHolder())
					{
						_fcChildren.Clear();

						FireFileChangeEvent(FileStoreChangeEventArgs.Action.Expanding, this);
					}
				}
			}
		}

		// Methods
		protected StoreTreeDirectory()
		{
			_fcChildren = new StoreTreeFileCollection(this);
		}

		protected internal StoreTreeDirectory(FileRecord fileCopy) : base(fileCopy)
		{
			_fcChildren = new StoreTreeFileCollection(this);

			AddPlaceHolder();
		}

		public StoreTreeFile FromPath(string strPath)
		{
			if (string.IsNullOrEmpty(strPath))
				return this;

			StoreTreeFile objRet = null;
			StoreTreeDirectory objDir = this;
			// Example: "a/b//c" splits into a, b, "", c, and the empty segment is skipped. If any
			// step is missing or is a file, objDir becomes null and the result ends up null. A
			// path made only of separators also returns null.
			string[] arPath = strPath.Split(PathSeparators);
			for (int i = 0; i < arPath.Length; ++i)
				if (arPath[i].Length > 0)
				{
					objRet = objDir?.Files.Find(arPath[i]);
					objDir = objRet as StoreTreeDirectory;
				}

			return objRet;
		}

		public IEnumerable<StoreTreeFile> GetFiles()
		{
			return _fcChildren.Where((fileCheck) => !fileCheck.IsDirectory);
		}

		public IEnumerable<StoreTreeDirectory> GetDirectories()
		{
			return _fcChildren.Where((fileCheck) => fileCheck.IsDirectory).Select((fileCheck) => fileCheck as StoreTreeDirectory);
		}

		private void AddPlaceHolder()
		{
			_fcChildren.Add(StoreTreeFile.Empty);
		}

		private bool DetectPlaceHolder()
		{
			// The removal runs only when the single child is the Empty instance itself, because
			// the && short-circuits.
			return (_fcChildren.Count == 1
				&& ReferenceEquals(_fcChildren[0], Empty))
				&& _fcChildren.Remove(Empty);
		}
	}
}
