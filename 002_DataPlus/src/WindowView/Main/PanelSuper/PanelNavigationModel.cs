/*
 * Manages the folders opened in the locations panel, each shown as a file tree, with commands to
 * open a document and to reveal, copy the path of, rename or delete an entry. Folder listings are
 * read on the shared background processor and merged into the tree on the UI thread by FillFolder,
 * which keeps entries that are still present along with their expanded state. Change reports only
 * raise a flag; a 500 ms timer then lists again the changed folders that are already listed. Every
 * tree reports its selection back here, and one location and one file are kept as the selection
 * that the file commands act on.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DataApp.Shared.Engine.DataLocation.Container.Model;
using DataApp.Shared.Engine.DataLocation.Location;
using DataPlus.WPFGUI.Contract;
using DataPlus.WPFGUI.WindowView.Main.Interface;
using DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model;
using DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model.Events;
using DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model.Mapper;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.Core.WPFGUI.Common;

namespace DataPlus.WPFGUI.WindowView.Main.PanelSuper;

/// <summary>
/// View model for the locations panel.
/// </summary>
public class PanelNavigationModel : BaseComponentViewModel
{
    private readonly LocationItemCollection _locations;
    private readonly DispatcherTimer _timerRefresh;
    /// <summary>
    /// Set by FlagLocationRefresh and read and cleared by the timer; volatile makes a write from
    /// another thread visible to the timer.
    /// </summary>
    private volatile bool _refreshFlagged;

    /// <summary>
    /// The location whose tree last reported a selection, and the file picked in it; the file
    /// commands work on these two.
    /// </summary>
    private LocationItem? _selectedLocation;
    private StoreTreeFile? _selectedFile;

    private RelayCommand? _relayCmdDocumentOpen;
    private RelayCommand? _relayCmdLocationOpenRecent;
    private RelayCommand? _relayCmdLocationClose;
    private RelayCommand? _relayCmdLocationRefresh;
    private RelayCommand? _relayCmdLocationReveal;
    private RelayCommand? _relayCmdLocationCopyPath;
    private RelayCommand? _relayCmdLocationCopyPathRelative;
    private RelayCommand? _relayCmdLocationRename;
    private RelayCommand? _relayCmdLocationDelete;

    public PanelNavigationModel(ZoneBase zone) : base(zone)
    {
        // The factory wraps each added location in a LocationItem, so Add takes a location while
        // the collection holds items.
        _locations = new LocationItemCollection(this, location => new LocationItem(location));

        _timerRefresh = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
        _timerRefresh.Tick += TimerRefresh_Tick;
        _timerRefresh.Start();
    }

    protected override void DisposeObject()
    {
        _timerRefresh.Stop();
        _timerRefresh.Tick -= TimerRefresh_Tick;

        // Walks a copy because CloseLocation removes from the collection; closing also unhooks
        // each tree's selection handler.
        foreach (var item in _locations.ToList())
            CloseLocation(item);

        base.DisposeObject();
    }

    private IDataPlusResourceService ResourceService => ZoneApplication.Current.Services.Locate<IDataPlusResourceService>();

    public LocationItemCollection Locations => _locations;

    public MRUFileCollection RecentLocations => ResourceService.MRUFilesLocation;

    #region Locations

    public void OpenLocation(string folder)
    {
        // A folder that doesn't exist is ignored and is not added to the recent list.
        if (!Directory.Exists(folder))
            return;

        // Recorded as recently used even when the folder is already open.
        ResourceService.MRUFilesLocation.Add(folder);

        // Compared with the folder's full path, ignoring case, so opening the same folder with
        // different letter case reuses its item.
        var item = _locations.FirstOrDefault(location => string.Equals(location.Location.Location, Path.GetFullPath(folder), StringComparison.OrdinalIgnoreCase));
        if (item == null)
        {
            _locations.Add(new LocalLocation(folder));
            // The new item is read back as the last entry, which relies on Add appending.
            item = _locations.Last();
            item.FileTree.SelectedFileChanged += FileTree_SelectedFileChanged;
        }

        // The location ends up expanded whether it was already open or just added.
        item.Expanded = true;
    }

    private void CloseLocation(LocationItem item)
    {
        item.FileTree.SelectedFileChanged -= FileTree_SelectedFileChanged;
        // Closing the selected location clears both selection fields, so the file commands become
        // unavailable.
        if (item == _selectedLocation)
        {
            _selectedLocation = null;
            _selectedFile = null;
        }

        _locations.Remove(item.Location);
    }

    public void StartFetchItems(LocationItem item, string path)
    {
        var location = item.Location;
        var dispatcher = Application.Current.Dispatcher;

        // The listing runs on the shared processor; only the merge goes back through the
        // dispatcher captured above, on the UI thread.
        ResourceService.SharedProcessor.Queue(() =>
        {
            List<FileRecord> records;
            try
            {
                records = location.GetItems(path).ToList();
            }
            catch (Exception)
            {
                // A folder that cannot be listed now keeps the entries it shows
                return;
            }

            dispatcher.BeginInvoke(() => FillFolder(item, path, records));
        });
    }

    public void FlagLocationRefresh()
    {
        _refreshFlagged = true;
    }

    private void FillFolder(LocationItem item, string path, List<FileRecord> records)
    {
        // The tree or the folder may be gone by the time the listing arrives, for example after
        // the location was closed; the result is then dropped.
        if (item.FileTree == null || item.FileTree.FromPath(path) is not StoreTreeDirectory folder)
            return;

        // Keep the entries still there (with their expanded folders), drop the rest, add the new ones
        var names = new HashSet<string>(records.Select(record => record.Name), StringComparer.OrdinalIgnoreCase);
        // The place holder entry is never removed here. With entries a and b and records b and c,
        // a is removed, b is kept as it is and c is added.
        foreach (var file in folder.Files.Where(file => file != StoreTreeFile.Empty && !names.Contains(file.Name)).ToList())
            folder.Files.Remove(file);

        foreach (var record in records)
        {
            if (folder.Files.Find(record.Name) == null)
                folder.Files.Add(record.ToTreeFile());
        }

        // A selected entry that is gone (renamed, deleted) leaves nothing selected
        if (item == _selectedLocation && _selectedFile != null && _selectedFile.Root == null)
            item.FileTree.SetSelectedItem(null);
    }

    private void TimerRefresh_Tick(object? sender, EventArgs e)
    {
        // Many change reports between two ticks lead to a single pass.
        if (!_refreshFlagged)
            return;

        _refreshFlagged = false;
        // Only locations that report changes are visited; the list is copied because the loop
        // starts fetches.
        foreach (var item in _locations.Where(location => location.HasChanges).ToList())
        {
            foreach (var path in item.GetChangedFolders())
            {
                // Only folders already listed are listed again
                if (item.FileTree.FromPath(path) is StoreTreeDirectory folder && IsListed(folder))
                    StartFetchItems(item, path);
            }
        }
    }

    private void FileTree_SelectedFileChanged(StoreTreeRoot sender, FileChangeEventArgs args)
    {
        // A cleared selection from any tree other than the selected one is ignored, so the other
        // trees clearing themselves below do not wipe out the current selection.
        if (args.Item == null && _selectedLocation?.FileTree != sender)
            return;

        // Otherwise the sender's location becomes the selected one, even when its own selection
        // was just cleared.
        _selectedLocation = _locations.FirstOrDefault(location => location.FileTree == sender);
        _selectedFile = args.Item;
        if (args.Item != null)
        {
            // One location holds the selection: the other trees drop theirs
            foreach (var item in _locations.Where(location => location.FileTree != sender))
                item.FileTree.SetSelectedItem(null);
        }

        // Makes WPF check CanExecute again for the commands that depend on the selection.
        CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>
    /// Yields the folder itself, then every listed folder below it depth first; an unexpanded
    /// folder is skipped together with everything under it.
    /// </summary>
    private static IEnumerable<StoreTreeDirectory> ListedFolders(StoreTreeDirectory folder)
    {
        yield return folder;
        foreach (var child in folder.GetDirectories().Where(IsListed))
        {
            foreach (var listed in ListedFolders(child))
                yield return listed;
        }
    }

    // A folder is listed once expanded: until then it holds only the place holder
    private static bool IsListed(StoreTreeDirectory folder)
    {
        // The root always counts as listed, even while it still holds the place holder.
        return folder.IsRoot || folder.Files.Find(file => ReferenceEquals(file, StoreTreeFile.Empty)) == null;
    }

    /// <summary>
    /// Full path on disk: the location folder joined with the entry's path inside it.
    /// </summary>
    private string? SelectedPath => _selectedFile == null || _selectedLocation == null
        ? null
        : Path.Combine(_selectedLocation.Location.Location, _selectedFile.FullName);

    #endregion

    #region Commands

    public RelayCommand CommandDocumentOpen => _relayCmdDocumentOpen ?? (_relayCmdDocumentOpen = new RelayCommand(ActionDocumentOpen, ActionCanDocumentOpen));
    public RelayCommand CommandLocationOpenRecent => _relayCmdLocationOpenRecent ?? (_relayCmdLocationOpenRecent = new RelayCommand(ActionLocationOpenRecent));
    public RelayCommand CommandLocationClose => _relayCmdLocationClose ?? (_relayCmdLocationClose = new RelayCommand(ActionLocationClose, ActionCanLocation));
    public RelayCommand CommandLocationRefresh => _relayCmdLocationRefresh ?? (_relayCmdLocationRefresh = new RelayCommand(ActionLocationRefresh, ActionCanLocation));
    public RelayCommand CommandLocationReveal => _relayCmdLocationReveal ?? (_relayCmdLocationReveal = new RelayCommand(ActionLocationReveal, ActionCanFileSelected));
    public RelayCommand CommandLocationCopyPath => _relayCmdLocationCopyPath ?? (_relayCmdLocationCopyPath = new RelayCommand(ActionLocationCopyPath, ActionCanFileSelected));
    public RelayCommand CommandLocationCopyPathRelative => _relayCmdLocationCopyPathRelative ?? (_relayCmdLocationCopyPathRelative = new RelayCommand(ActionLocationCopyPathRelative, ActionCanFileSelected));
    public RelayCommand CommandLocationRename => _relayCmdLocationRename ?? (_relayCmdLocationRename = new RelayCommand(ActionRename, ActionCanFileSelected));
    public RelayCommand CommandLocationDelete => _relayCmdLocationDelete ?? (_relayCmdLocationDelete = new RelayCommand(ActionDelete, ActionCanFileSelected));

    private void ActionDocumentOpen(object objParam)
    {
        // Only reached through ActionCanDocumentOpen, which requires a selected entry that is not
        // a folder.
        Zone.Locate<IDocumentContainer>().Document_Open(SelectedPath!);
    }

    private bool ActionCanDocumentOpen(object objParam)
    {
        return _selectedFile != null && !_selectedFile.IsDirectory;
    }

    private void ActionLocationOpenRecent(object objParam)
    {
        // A parameter that isn't a string gives an empty path, which OpenLocation ignores because
        // no such folder exists.
        OpenLocation(objParam as string ?? string.Empty);
    }

    private void ActionLocationClose(object objParam)
    {
        // Uses the item passed from the view, otherwise the selected location; ActionCanLocation
        // requires one of the two.
        CloseLocation((objParam as LocationItem ?? _selectedLocation)!);
    }

    private void ActionLocationRefresh(object objParam)
    {
        var item = (objParam as LocationItem ?? _selectedLocation)!;
        // Lists again every folder that is already listed, root included, and leaves unexpanded
        // ones alone.
        foreach (var folder in ListedFolders(item.FileTree).ToList())
            StartFetchItems(item, folder.FullName);
    }

    private bool ActionCanLocation(object objParam)
    {
        return (objParam as LocationItem ?? _selectedLocation) != null;
    }

    private void ActionLocationReveal(object objParam)
    {
        // Explorer's /select switch opens the parent folder with the entry highlighted; the quotes
        // keep paths with spaces in one argument.
        Process.Start("explorer.exe", "/select,\"" + SelectedPath + "\"");
    }

    private void ActionLocationCopyPath(object objParam)
    {
        Clipboard.SetText(SelectedPath!);
    }

    private void ActionLocationCopyPathRelative(object objParam)
    {
        // Copies the path inside the location, without the location folder in front.
        Clipboard.SetText(_selectedFile!.FullName);
    }

    private bool ActionCanFileSelected(object objParam)
    {
        return _selectedFile != null;
    }

    private void ActionRename(object objParam)
    {
        var item = _selectedLocation!;
        var file = item.ItemEditing;

        // First the name is edited in place; then it is taken, or the edit cancelled
        if (file == null)
        {
            _selectedFile!.IsEditing = true;
            return;
        }

        var newName = item.NameEditing?.Trim();
        // The edit ends whatever happens next, so the tree leaves edit mode even when the new name
        // is refused.
        item.CancelEdit();
        // Nothing is renamed for a "cancel" parameter, an empty or unchanged name, or a name
        // holding a character that is invalid in file names, such as a/b.
        if (objParam as string == "cancel" || string.IsNullOrEmpty(newName) || newName == file.Name
            || newName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            return;

        var source = Path.Combine(item.Location.Location, file.FullName);
        var target = Path.Combine(item.Location.Location, file.MakeRenamePath(newName));
        try
        {
            if (file.IsDirectory)
                Directory.Move(source, target);
            else
                File.Move(source, target);
        }
        catch (Exception ex)
        {
            // A failed move is reported, and the parent folder is still listed again afterwards.
            MessageBox.Show(ex.Message, "Rename");
        }

        // Listing the parent again shows the new name; an entry with no parent uses the empty
        // path.
        StartFetchItems(item, file.Parent?.FullName ?? string.Empty);
    }

    private void ActionDelete(object objParam)
    {
        var item = _selectedLocation!;
        var file = _selectedFile!;
        var messageConfirm = new MsgActionConfirmSingle()
        {
            Name = "Confirm Delete",
            Message = "Are you sure you want to delete '" + file.FullName + "'?"
        };

        ZoneApplication.Current.Mediator.SendOne(this, messageConfirm);
        // The entry is deleted only if the confirmation comes back with Proceed set.
        if (!messageConfirm.Proceed)
            return;

        var path = SelectedPath!;
        try
        {
            // A folder is deleted together with everything in it.
            if (file.IsDirectory)
                Directory.Delete(path, true);
            else
                File.Delete(path);
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, "Delete");
        }

        // The parent is listed again so the removed entry disappears; an entry with no parent uses
        // the empty path.
        StartFetchItems(item, file.Parent?.FullName ?? string.Empty);
    }

    #endregion
}
