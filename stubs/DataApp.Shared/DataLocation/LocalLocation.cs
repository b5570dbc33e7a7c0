// Stand-in for the DataApp.Shared library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.DataLocation.Container.Model;
using DataApp.Shared.Engine.DataLocation.Location.Interface;
using DataApp.Shared.Engine.DataLocation.Monitor.Interface;

namespace DataApp.Shared.Engine.DataLocation.Container.Model
{
    /// <summary>
    /// A file or folder as a location lists it.
    /// </summary>
    public class FileRecord
    {
        public FileRecord(FileSystemInfo info)
        {
            Name = info.Name;
            Size = info is FileInfo file ? file.Length : 0;
            CreationTime = info.CreationTime;
            LastAccessTime = info.LastAccessTime;
            LastWriteTime = info.LastWriteTime;
            Attributes = info.Attributes;
        }

        public string Name { get; }

        public long Size { get; }

        public DateTime CreationTime { get; }

        public DateTime LastAccessTime { get; }

        public DateTime LastWriteTime { get; }

        public FileAttributes Attributes { get; }

        public bool IsDirectory()
        {
            return (Attributes & FileAttributes.Directory) == FileAttributes.Directory;
        }
    }
}

namespace DataApp.Shared.Engine.DataLocation.Monitor.Interface
{
    /// <summary>
    /// Watches a location for changes.
    /// </summary>
    public interface IDeviceMonitor
    {
        bool HasChanges { get; }

        event EventHandler ChangeDetected;

        /// <summary>
        /// the folders (relative to the location, "" for its root) that changed since the last call
        /// </summary>
        List<string> GetChangedFolders();
    }
}

namespace DataApp.Shared.Engine.DataLocation.Location.Interface
{
    /// <summary>
    /// A place holding files: its folders are listed on demand and watched for changes.
    /// </summary>
    public interface ILocation
    {
        string Name { get; }

        /// <summary>
        /// the full path of the location's root folder
        /// </summary>
        string Location { get; }

        IDeviceMonitor Monitor { get; }

        /// <summary>
        /// the files and folders of the folder at the path relative to the root
        /// </summary>
        IEnumerable<FileRecord> GetItems(string relativePath);
    }
}

namespace DataApp.Shared.Engine.DataLocation.Location
{
    /// <summary>
    /// A folder of the local file system as a location, its own monitor: it watches the folder and its sub-folders,
    /// and keeps the folders that changed.
    /// </summary>
    public class LocalLocation : ILocation, IDeviceMonitor
    {
        private readonly FileSystemWatcher _watcher;
        private readonly HashSet<string> _changedFolders = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public LocalLocation(string folder)
        {
            Location = Path.GetFullPath(folder);
            Name = Path.GetFileName(Location.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            if (string.IsNullOrEmpty(Name))
                Name = Location;

            _watcher = new FileSystemWatcher(Location) { IncludeSubdirectories = true };
            _watcher.Created += Watcher_Changed;
            _watcher.Deleted += Watcher_Changed;
            _watcher.Renamed += Watcher_Changed;
            _watcher.EnableRaisingEvents = true;
        }

        public event EventHandler ChangeDetected;

        public string Name { get; }

        public string Location { get; }

        public IDeviceMonitor Monitor => this;

        public bool HasChanges
        {
            get
            {
                lock (_changedFolders)
                    return _changedFolders.Count > 0;
            }
        }

        public IEnumerable<FileRecord> GetItems(string relativePath)
        {
            DirectoryInfo folder = new DirectoryInfo(Path.Combine(Location, relativePath ?? string.Empty));
            return folder.EnumerateFileSystemInfos()
                         .Where(info => (info.Attributes & (FileAttributes.Hidden | FileAttributes.System)) == 0)
                         .Select(info => new FileRecord(info));
        }

        public List<string> GetChangedFolders()
        {
            lock (_changedFolders)
            {
                List<string> folders = _changedFolders.ToList();
                _changedFolders.Clear();
                return folders;
            }
        }

        private void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            string folder = Path.GetRelativePath(Location, Path.GetDirectoryName(e.FullPath) ?? Location);
            lock (_changedFolders)
                _changedFolders.Add(folder == "." ? string.Empty : folder);
            ChangeDetected?.Invoke(this, EventArgs.Empty);
        }
    }
}
