/*
 * Backs the main window: it owns an operation host whose definition names the source and output
 * files, reads the head of the source into a preview, and derives column sets from it. LoadSource
 * builds the preview and source columns, then RefreshPresentation builds the merged set, which the
 * host extends, and the present set, the output columns in order, and pushes both to the host and
 * the grid. Runs are queued on the shared operation processor; its start and completion events
 * post their work to the UI dispatcher, where a timer refreshes the process list and drops
 * finished items after a delay. Messages go to a newest-first history and to the message bar.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Stage;
using DataApp.Shared.Engine.FormatList;
using DataPlus.Engine.Actions.Direct;
using DataPlus.Engine.Actions.Shared.Model;
using DataPlus.Engine.AsyncOperations.OperationExecution;
using DataPlus.Engine.AsyncOperations.OperationExecution.Events;
using DataPlus.Engine.AsyncOperations.OperationExecution.Interface;
using DataPlus.Engine.Exchange.Merge;
using DataPlus.Engine.Helper;
using DataPlus.Engine.Macro;
using DataPlus.Engine.Operation.Definition.Exchange;
using DataPlus.Engine.Operation.Definition.Shared;
using DataPlus.Engine.Operation.Executor.Helper;
using DataPlus.Engine.Operation.Executor.Shared;
using DataPlus.WPFGUI.Contract;
using DataPlus.WPFGUI.ViewControl.PreviewSource;
using DataPlus.WPFGUI.WindowView.DataProfiles;
using DataPlus.WPFGUI.WindowView.Guide;
using DataPlus.WPFGUI.WindowView.Main.Constant;
using DataPlus.WPFGUI.WindowView.Main.Control.Model;
using DataPlus.WPFGUI.WindowView.Main.Interface;
using DataPlus.WPFGUI.WindowView.Main.Notification.Interface;
using DataPlus.WPFGUI.WindowView.Main.Notification.Model;
using DataPlus.WPFGUI.WindowView.Main.Panel;
using DataPlus.WPFGUI.WindowView.Main.PanelSub;
using DataPlus.WPFGUI.WindowView.Main.PanelSuper;
using DataPlus.WPFGUI.WindowView.Options;
using DataPlus.WPFGUI.WindowView.ProxyConfigEdit;
using DataPlus.WPFGUI.WindowView.ProxyConfigEdit.Params;
using Microsoft.Win32;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.WPF.Dialogs;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.Core.WPFGUI.Common;
using WelmeLio.Core.WPFGUI.Interfaces;
using WelmeLio.Core.WPFGUI.Messages;

namespace DataPlus.WPFGUI.ViewModel.Main;

/// <summary>
/// View model for the main window.
/// </summary>
public class WindowMainModel : BaseWindowViewModel, IDocumentContainer, IMessageBarHost
{
    /// <summary>
    /// LoadSource stops fetching once the preview holds 1000 rows, so a large file shows only its
    /// first 1000.
    /// </summary>
    private const int PREVIEW_ROW_COUNT = 1000;
    /// <summary>
    /// User-setting keys for the last document path and the last opened folder, used as the open
    /// dialogs' starting directories.
    /// </summary>
    private const string LAST_DOCUMENT_SETTING = "Application/LastDocumentOpened";
    private const string LAST_LOCATION_SETTING = "Application/LastLocationOpened";

    private readonly ZoneBase _zone;
    /// <summary>
    /// The preview grid's model; disposed with this view model.
    /// </summary>
    private readonly DataPreviewDualModel _previewSource = new();
    private readonly OperationHostModel _operationHost;
    /// <summary>
    /// One item per task reported as starting; items stay after completion until the timer removes
    /// them.
    /// </summary>
    private readonly ObservableCollection<CurrentProcessItem> _processes = new();
    private readonly ObservableCollection<MessageItem> _messages = new();
    /// <summary>
    /// Runs only while process items exist: started when a task starts and stopped on the tick that
    /// finds the list empty.
    /// </summary>
    private readonly DispatcherTimer _timerProcesses;

    /// <summary>
    /// Created on the first read of SuperPanel while navigation is shown, then kept when the panel
    /// is hidden.
    /// </summary>
    private PanelNavigationModel? _panelNavigation;
    private SuperPanelType _superPanelType;
    private object? _subPanel;

    /// <summary>
    /// These four are replaced by new instances on each load or refresh rather than changed in
    /// place, so callers must read the properties again afterwards.
    /// </summary>
    private StageTable _previewData = new();
    private MergeColumnCollection _mergeColumnsSource = new();
    private MergeColumnCollection _mergeColumnsMerged = new();
    private MergeColumnCollection _mergeColumnsPresent = new();
    /// <summary>
    /// True after SetOutputColumns; while false, an empty output list is refilled with every source
    /// column.
    /// </summary>
    private bool _outputChosen;
    /// <summary>
    /// Names of added columns already appended to the output once, compared ignoring case, so a
    /// column later removed from the output is not appended again on each refresh.
    /// </summary>
    private readonly HashSet<string> _outputAdded = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Set during a refresh and while SetOutputColumns loads the list, so a RefreshPresentation
    /// call made meanwhile returns at once.
    /// </summary>
    private bool _refreshingPresentation;

    private MessageItem? _messageBar;
    private bool _messageHistoryOpen;

    private RelayCommand? _relayCmdMessageBarClose;
    private RelayCommand? _relayCmdShowNavigationPanel;
    private RelayCommand? _relayCmdShowDocumentProperties;
    private RelayCommand? _relayCmdDetailCloseCurrent;
    private RelayCommand? _relayCmdLocationOpen;
    private RelayCommand? _relayCmdDocumentOpen;
    private RelayCommand? _relayCmdDocumentReload;
    private RelayCommand? _relayCmdGridAutoSizeColumnWidth;
    private RelayCommand? _relayCmdGridZoom;
    private RelayCommand? _relayCmdGridAutoSizeRowHeight;
    private RelayCommand? _relayCmdShowInstruction;
    private RelayCommand? _relayCmdOperationStart;
    private RelayCommand? _relayCmdOperationStop;
    private RelayCommand? _relayCmdProxyConfigEdit;
    private RelayCommand? _relayCmdDataProfilesEdit;
    private RelayCommand? _relayCmdOptions;
    private RelayCommand? _relayCmdAbout;
    private RelayCommand? _relayCmdCheckNetwork;
    private RelayCommand? _relayCmdCheckVersion;
    private RelayCommand? _relayCmdManageLicenses;

    public WindowMainModel()
    {
        // The window's zone: its panels find the document through it
        _zone = new ZoneBase(ZoneApplication.Current);
        _zone.Services.Register<IDocumentContainer>(this);

        // The host holds the operation whose Exchange settings the document properties read.
        _operationHost = new OperationHostModel(_zone);

        // The document starts with the program's defaults
        Exchange.DelimitersSourceSource.MaxCellSize = ResourceService.DefaultValues.MaxCellSize;
        Exchange.DelimetersOutput.Encoding = ResourceService.DefaultValues.Encoding;

        // The processor is located in the application zone and holds these handlers until
        // DisposeObject removes them; without that it would keep this model reachable.
        ResourceService.OperationProcessor.TaskStarting += OperationProcessor_TaskStarting;
        ResourceService.OperationProcessor.TaskComplete += OperationProcessor_TaskComplete;

        // Polls at the VisualTiming interval to refresh progress and expire finished items.
        _timerProcesses = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(VisualTiming.TIME_SHOW_TASKS) };
        _timerProcesses.Tick += TimerProcesses_Tick;

        // Builds the preview for whatever source the definition already names; with none, the
        // preview is empty and no status is shown.
        LoadSource();
    }

    protected override void DisposeObject()
    {
        _timerProcesses.Stop();
        _timerProcesses.Tick -= TimerProcesses_Tick;

        ResourceService.OperationProcessor.TaskStarting -= OperationProcessor_TaskStarting;
        ResourceService.OperationProcessor.TaskComplete -= OperationProcessor_TaskComplete;

        _operationHost.Dispose();
        _previewSource.Dispose();
        // Replaces this window's registration in its zone with null.
        _zone.Services.Register<IDocumentContainer>(null);

        base.DisposeObject();
    }

    #region Services

    /// <summary>
    /// Each service property looks its service up in the application zone on every read rather than
    /// caching it.
    /// </summary>
    public IAppEnvironmentService AppEnvironment => ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();

    public IAppProductService AppProduct => ZoneApplication.Current.Services.Locate<IAppProductService>();

    public IAppLicenseService AppLicenses => ZoneApplication.Current.Services.Locate<IAppLicenseService>();

    public IDataPlusResourceService ResourceService => ZoneApplication.Current.Services.Locate<IDataPlusResourceService>();

    private IViewManagerService ViewManager => ZoneApplication.Current.Services.Locate<IViewManagerService>();

    #endregion

    #region Panels

    public OperationHostModel OperationHost => _operationHost;

    public SuperPanelType SuperPanelType
    {
        get => _superPanelType;
        set
        {
            // SuperPanel is derived from the type, so its change is raised too.
            if (SetAndNotify(ref _superPanelType, value))
                RaisePropertyChanged(nameof(SuperPanel));
        }
    }

    public object? SuperPanel
    {
        get
        {
            // Navigation is the only super panel; any other type shows nothing.
            if (_superPanelType != SuperPanelType.Navigation)
                return null;

            return _panelNavigation ??= new PanelNavigationModel(_zone);
        }
    }

    public object? SubPanel
    {
        get => _subPanel;
        // The old panel is disposed only when the value really changes, so assigning the same
        // panel keeps it alive.
        private set
        {
            var oldPanel = _subPanel;
            if (SetAndNotify(ref _subPanel, value))
                (oldPanel as IDisposable)?.Dispose();
        }
    }

    public MRUFileCollection MRUFilesDocument => ResourceService.MRUFilesDocument;

    #endregion

    #region Document

    /// <summary>
    /// Read through the host on every access, so the document settings always come from its current
    /// operation.
    /// </summary>
    public DefinitionExchange Exchange => _operationHost.Operation.Exchange;

    public StageTable PreviewData => _previewData;

    public MergeColumnCollection MergeColumnsSource => _mergeColumnsSource;

    public MergeColumnCollection MergeColumnsMerged => _mergeColumnsMerged;

    public MergeColumnCollection MergeColumnsPresent => _mergeColumnsPresent;

    public DataPreviewDualModel PreviewSource => _previewSource;

    /// <summary>
    /// A source of C:\data\list.csv gives "list.csv - " followed by the product name; with no
    /// source, the product name alone.
    /// </summary>
    public string DocumentTitle => string.IsNullOrEmpty(Exchange.FileNameSource)
        ? AppProduct.ProductName
        : Path.GetFileName(Exchange.FileNameSource) + " - " + AppProduct.ProductName;

    public void Document_Open(string documentPath)
    {
        // An empty path is ignored before anything is recorded.
        if (string.IsNullOrEmpty(documentPath))
            return;

        ResourceService.MRUFilesDocument.Add(documentPath);
        AppFacilities.UpdateLastLocation(LAST_DOCUMENT_SETTING, documentPath);

        // The same file is read again here; a new one reloads through the definition's change event
        if (documentPath == Exchange.FileNameSource)
        {
            // Reached only when the path equals the current one exactly, letter case included, so
            // the same file in other case takes the new-document path.
            LoadSource();
            return;
        }

        // A new document: its output columns are not chosen yet
        _outputChosen = false;
        // Cleared with the flag so the new document's added columns are appended afresh.
        _outputAdded.Clear();
        Exchange.FileNameSource = documentPath;
    }

    // Reads the first rows of the source file into the preview
    public void LoadSource()
    {
        var exchange = Exchange;
        var previewData = new StageTable();
        var status = string.Empty;

        // File.Exists is false for a null or empty name, so with no document the preview is just
        // empty and the status stays blank.
        if (File.Exists(exchange.FileNameSource))
        {
            try
            {
                // The descriptor combines the source delimiter settings with the profile resolver;
                // the using block disposes the source even when reading throws.
                using (ISource source = DelimeterHelper.CreateSourceDescriptor(exchange.DelimitersSourceSource, exchange.FileNameSource, ResolveProfile).CreateSource(null))
                {
                    // Columns are copied before rows so each added row meets a complete schema.
                    foreach (DataColumn column in source.OpenSchema())
                        previewData.Columns.AddNewCopy(column);

                    // One SourceData instance is passed to every FetchRow call.
                    var row = new SourceData();
                    // Ends at 1000 rows or when FetchRow returns false, whichever comes first.
                    while (previewData.Rows.Count < PREVIEW_ROW_COUNT && source.FetchRow(row))
                        previewData.AddRow(row);
                }
            }
            catch (Exception ex)
            {
                // On any read failure the rows read so far are dropped, leaving an empty preview
                // and the exception text as status.
                previewData = new StageTable();
                status = "The file could not be read: " + ex.Message;
            }
        }
        else if (!string.IsNullOrEmpty(exchange.FileNameSource))
        {
            // A name that is set but has no file is reported by name.
            status = "The file " + exchange.FileNameSource + " does not exist.";
        }

        _previewData = previewData;
        _mergeColumnsSource = new MergeColumnCollection(previewData.Columns);

        _previewSource.PreviewData = previewData;
        _previewSource.StatusMessageSource = status;
        // Resets the current cell when its top row is past the new data, for example row 500 after
        // a reload gives 200 rows.
        if (_previewSource.CellCurrent.Bounds.TopRow >= previewData.Rows.Count)
            _previewSource.CellCurrent = new CellSelection();
        // The host learns of the new source before the presentation is rebuilt from it.
        _operationHost.SourceDataChanged();

        // Rebuilds the merged and present sets from the new preview columns.
        RefreshPresentation();
        RaisePropertyChanged(nameof(DocumentTitle));
    }

    public void RefreshPresentation()
    {
        if (_refreshingPresentation)
            return;

        _refreshingPresentation = true;
        try
        {
            // A fresh merged set is built from the preview columns and the host fills in the
            // operation's columns before it replaces the field.
            var merged = new MergeColumnCollection(_previewData.Columns);
            _operationHost.UpdateMerged(merged);
            _mergeColumnsMerged = merged;
            _operationHost.MergeDataChanged();

            // Output: every source column until the user chooses, plus the columns the operation adds
            var output = Exchange.ColumnsOutput;
            // With no preview columns, as for a missing or unreadable file, the output list is
            // kept as it is.
            if (_previewData.Columns.Count > 0)
            {
                // Drops non-source output columns the merge no longer has, such as a column the
                // operation no longer adds.
                output.Remove(columnRef => columnRef.DataColumn.OutputAction != MergeColumn.MergeType.Source && merged.FindByName(columnRef.Name) == null);
                // Any remaining unmatched reference is a source column, so the file's layout
                // changed: the list is emptied and the choice forgotten, to be refilled below.
                if (output.IndexOf(columnRef => merged.FindByName(columnRef.Name) == null) != -1)
                {
                    output.Clear();
                    _outputChosen = false;
                }
            }
            // For a file with columns A, B and C and no choice made, the output becomes A, B, C.
            if (output.Count == 0 && !_outputChosen)
            {
                output.LoadFrom(_mergeColumnsSource.Select(column => new ColumnRef(column)));
                // Cleared so every added column is appended after the refilled source columns.
                _outputAdded.Clear();
            }

            var added = merged.Where(column => column.OutputAction == MergeColumn.MergeType.PlusNew).ToList();
            // Forgets names the operation no longer adds, so one that returns is appended again.
            _outputAdded.IntersectWith(added.Select(column => column.Name));
            foreach (var column in added.Where(column => _outputAdded.Add(column.Name)))
            {
                // Compared ignoring case so a column already in the output is not listed twice.
                if (output.IndexOf(columnRef => string.Equals(columnRef.Name, column.Name, StringComparison.OrdinalIgnoreCase)) == -1)
                    output.Add(new ColumnRef(column));
            }

            // The grid shows the output columns, in their order
            var present = new MergeColumnCollection();
            foreach (var columnRef in output)
            {
                var column = merged.FindByName(columnRef.Name);
                // Keeps the first reference to each merged column ID, so a column listed twice
                // appears once.
                if (column != null && present.FindID(column.ID) == null)
                    present.Add(column.Name, column);
            }
            _mergeColumnsPresent = present;

            // The grid gets the columns in output order, then the host, the grid and an open
            // properties panel are told.
            _previewSource.PresentationColumns = present;
            _operationHost.PresentDataChanged();
            _previewSource.PresentDataChanged();
            (SubPanel as PanelDocumentPropertiesModel)?.RefreshColumns();
        }
        finally
        {
            // Cleared even when the rebuild throws, so later refreshes are not blocked.
            _refreshingPresentation = false;
        }
    }

    public void SetOutputColumns(IEnumerable<ColumnRef> columns)
    {
        // Marks the output as chosen, so an empty choice stays empty instead of being refilled
        // with all source columns.
        _outputChosen = true;
        // Set while loading so refreshes caused by the list change are skipped; one refresh
        // follows below.
        _refreshingPresentation = true;
        try
        {
            Exchange.ColumnsOutput.LoadFrom(columns);
        }
        finally
        {
            _refreshingPresentation = false;
        }

        RefreshPresentation();
    }

    public void OperationDataChanged()
    {
        RefreshPresentation();
    }

    public DataProfile? ResolveProfile(string extension)
    {
        // With profiles turned off, no profile is used for any extension.
        if (!Exchange.DelimitersSourceSource.ProfilesEnabled)
            return null;

        // Takes the first profile whose extension equals the given one ignoring case; none
        // matching gives null.
        return ResourceService.DataProfiles.FirstOrDefault(profile => string.Equals(profile.Extension, extension, StringComparison.OrdinalIgnoreCase));
    }

    #endregion

    #region Processing

    public ObservableCollection<CurrentProcessItem> Processes => _processes;

    public bool HasProcesses => _processes.Count > 0;

    /// <summary>
    /// Queues the executor, starts the processor and returns its tracker as the monitor; the
    /// process item appears later, through TaskStarting.
    /// </summary>
    public IOperationMonitor StartProcessing(Type typeSource, OperationExecutor_Base operationExecutor)
    {
        var processor = ResourceService.OperationProcessor;
        var tracker = processor.QueueCleanTask(operationExecutor);
        processor.StartProcessing();

        return tracker;
    }

    private void OperationProcessor_TaskStarting(OperationExecuteManager sender, TaskOperationEventEventArgs args)
    {
        // Posts the work to the UI dispatcher, because the collection and the timer belong to the
        // UI thread.
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            // The item is labelled with the output file name current when the task starts.
            _processes.Add(new CurrentProcessItem(args.Tracker, Path.GetFileName(Exchange.FileNameOutput)));
            _timerProcesses.Start();
            RaisePropertyChanged(nameof(HasProcesses));
        });
    }

    private void OperationProcessor_TaskComplete(OperationExecuteManager sender, TaskOperationEventEventArgs args)
    {
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            // A task with no item in the list shows no message, but commands are still requeried.
            var item = _processes.FirstOrDefault(process => process.Tracker == args.Tracker);
            if (item != null)
            {
                item.Completed();
                ShowMessage(item.Outcome(out var level), level);
            }

            // Makes WPF re-evaluate CanExecute, so Start and Stop update their enabled state.
            CommandManager.InvalidateRequerySuggested();
        });
    }

    private void TimerProcesses_Tick(object? sender, EventArgs e)
    {
        // Iterates a copy because finished items are removed during the loop.
        foreach (var item in _processes.ToList())
        {
            item.Refresh();
            // An item completed longer than TIME_KEEP_TASKS is removed on this tick.
            if (item.CompletedFor > TimeSpan.FromMilliseconds(VisualTiming.TIME_KEEP_TASKS))
                _processes.Remove(item);
        }

        if (_processes.Count == 0)
        {
            _timerProcesses.Stop();
            RaisePropertyChanged(nameof(HasProcesses));
        }
    }

    #endregion

    #region Messages

    public ObservableCollection<MessageItem> Messages => _messages;

    public MessageItem? MessageBar
    {
        get => _messageBar;
        private set => SetAndNotify(ref _messageBar, value);
    }

    public bool IsMessageHistoryOpen
    {
        get => _messageHistoryOpen;
        set => SetAndNotify(ref _messageHistoryOpen, value);
    }

    public void ShowMessage(string text, MessageLevel level)
    {
        var message = new MessageItem(text, level);
        // Inserted at index 0, so the history lists the newest message first.
        _messages.Insert(0, message);
        MessageBar = message;
    }

    public void CloseMessageBar()
    {
        MessageBar = null;
    }

    public void ShowMessageHistoryPopup(bool show)
    {
        // The history popup opens only when there is at least one message.
        IsMessageHistoryOpen = show && _messages.Count > 0;
    }

    #endregion

    #region Closing

    public bool ConfirmClose()
    {
        // Only unfinished processes need confirmation; finished ones stay listed until the timer
        // removes them.
        var running = _processes.Where(process => !process.IsCompleted).ToList();
        if (running.Count > 0)
        {
            var messageConfirm = new MsgActionConfirmSingle()
            {
                Name = "Confirm Close",
                Message = "An operation is still running. Stop it and close?"
            };

            ZoneApplication.Current.Mediator.SendOne(this, messageConfirm);
            // A declined confirmation cancels the close and leaves the tasks running.
            if (!messageConfirm.Proceed)
                return false;

            foreach (var process in running)
                StopProcess(process);
        }

        // Settings are saved only when the close goes ahead.
        _operationHost.SaveSettings();
        return true;
    }

    #endregion

    #region Commands

    /// <summary>
    /// Each command is created on first read and then reused, so bindings share one instance.
    /// </summary>
    public RelayCommand CommandMessageBarClose => _relayCmdMessageBarClose ?? (_relayCmdMessageBarClose = new RelayCommand(ActionMessageBarClose, ActionCanMessageBarClose));
    public RelayCommand CommandShowNavigationPanel => _relayCmdShowNavigationPanel ?? (_relayCmdShowNavigationPanel = new RelayCommand(ActionShowNavigationPanel));
    public RelayCommand CommandShowDocumentProperties => _relayCmdShowDocumentProperties ?? (_relayCmdShowDocumentProperties = new RelayCommand(ActionShowDocumentProperties));
    public RelayCommand CommandDetailCloseCurrent => _relayCmdDetailCloseCurrent ?? (_relayCmdDetailCloseCurrent = new RelayCommand(ActionDetailCloseCurrent, ActionCanDetailCloseCurrent));
    public RelayCommand CommandLocationOpen => _relayCmdLocationOpen ?? (_relayCmdLocationOpen = new RelayCommand(ActionLocationOpen));
    public RelayCommand CommandDocumentOpen => _relayCmdDocumentOpen ?? (_relayCmdDocumentOpen = new RelayCommand(ActionDocumentOpen));
    public RelayCommand CommandDocumentReload => _relayCmdDocumentReload ?? (_relayCmdDocumentReload = new RelayCommand(ActionDocumentReload, ActionCanDocumentReload));
    public RelayCommand CommandGridAutoSizeColumnWidth => _relayCmdGridAutoSizeColumnWidth ?? (_relayCmdGridAutoSizeColumnWidth = new RelayCommand(ActionGridAutoSizeColumnWidth, ActionCanGridAutoSizeColumnWidth));
    public RelayCommand CommandGridZoom => _relayCmdGridZoom ?? (_relayCmdGridZoom = new RelayCommand(ActionGridZoom, ActionCanGridZoom));
    public RelayCommand CommandGridAutoSizeRowHeight => _relayCmdGridAutoSizeRowHeight ?? (_relayCmdGridAutoSizeRowHeight = new RelayCommand(ActionGridAutoSizeRowHeight, ActionCanGridAutoSizeRowHeight));
    public RelayCommand CommandShowInstruction => _relayCmdShowInstruction ?? (_relayCmdShowInstruction = new RelayCommand(ActionShowInstruction));
    public RelayCommand CommandOperationStart => _relayCmdOperationStart ?? (_relayCmdOperationStart = new RelayCommand(ActionOperationStart, ActionCanOperationStart));
    public RelayCommand CommandOperationStop => _relayCmdOperationStop ?? (_relayCmdOperationStop = new RelayCommand(ActionOperationStop, ActionCanOperationStop));
    public RelayCommand CommandProxyConfigEdit => _relayCmdProxyConfigEdit ?? (_relayCmdProxyConfigEdit = new RelayCommand(ActionProxyConfigEdit));
    public RelayCommand CommandActionDataProfilesEdit => _relayCmdDataProfilesEdit ?? (_relayCmdDataProfilesEdit = new RelayCommand(ActionDataProfilesEdit));
    public RelayCommand CommandActionOptions => _relayCmdOptions ?? (_relayCmdOptions = new RelayCommand(ActionOptions));
    public RelayCommand CommandActionAbout => _relayCmdAbout ?? (_relayCmdAbout = new RelayCommand(ActionAbout));
    public RelayCommand CommandCheckNetwork => _relayCmdCheckNetwork ?? (_relayCmdCheckNetwork = new RelayCommand(ActionCheckNetwork));
    public RelayCommand CommandCheckVersion => _relayCmdCheckVersion ?? (_relayCmdCheckVersion = new RelayCommand(ActionCheckVersion));
    public RelayCommand CommandActionManageLicenses => _relayCmdManageLicenses ?? (_relayCmdManageLicenses = new RelayCommand(ActionManageLicenses));

    #endregion

    #region Actions

    private void ActionMessageBarClose(object objParam)
    {
        CloseMessageBar();
    }

    private bool ActionCanMessageBarClose(object objParam)
    {
        return MessageBar != null;
    }

    private void ActionShowNavigationPanel(object objParam)
    {
        // Toggles between the navigation panel and none.
        SuperPanelType = SuperPanelType == SuperPanelType.Navigation ? SuperPanelType.None : SuperPanelType.Navigation;
    }

    private void ActionShowDocumentProperties(object objParam)
    {
        // An already open properties panel is kept with its state rather than replaced.
        if (SubPanel is not PanelDocumentPropertiesModel)
            SubPanel = new PanelDocumentPropertiesModel(this);
    }

    private void ActionDetailCloseCurrent(object objParam)
    {
        // Assigning null through the setter disposes the closed panel.
        SubPanel = null;
    }

    private bool ActionCanDetailCloseCurrent(object objParam)
    {
        return SubPanel != null;
    }

    private void ActionDocumentReload(object objParam)
    {
        LoadSource();
    }

    private bool ActionCanDocumentReload(object objParam)
    {
        // Also false when no source is named.
        return File.Exists(Exchange.FileNameSource);
    }

    private void ActionGridAutoSizeColumnWidth(object objParam)
    {
        // The grid actions each wrap the preview model in a new ActionContext and pass the command
        // parameter on.
        new CmdActionAutoSizeColumnWidth().Execute(new ActionContext(_previewSource), objParam);
    }

    private bool ActionCanGridAutoSizeColumnWidth(object objParam)
    {
        return CmdActionAutoSizeColumnWidth.CanExecute(new ActionContext(_previewSource), objParam);
    }

    private void ActionGridZoom(object objParam)
    {
        new CmdActionZoom().Execute(new ActionContext(_previewSource), objParam);
    }

    private bool ActionCanGridZoom(object objParam)
    {
        return CmdActionZoom.CanExecute(new ActionContext(_previewSource), objParam);
    }

    private void ActionGridAutoSizeRowHeight(object objParam)
    {
        new CmdActionSetLineHeightMode().Execute(new ActionContext(_previewSource), objParam);
    }

    private bool ActionCanGridAutoSizeRowHeight(object objParam)
    {
        return CmdActionSetLineHeightMode.CanExecute(new ActionContext(_previewSource), objParam);
    }

    private void ActionShowInstruction(object objParam)
    {
        ViewManager.ShowView(new WindowGuide(), null, true);
    }

    private bool ActionCanOperationStart(object objParam)
    {
        // The host decides whether its operation can currently run.
        return _operationHost.CanExecute();
    }

    private void ActionOperationStop(object objParam)
    {
        _processes.Where(process => !process.IsCompleted).ToList().ForEach(StopProcess);
    }

    private bool ActionCanOperationStop(object objParam)
    {
        return _processes.Any(process => !process.IsCompleted);
    }

    private void ActionDataProfilesEdit(object objParam)
    {
        ViewManager.ShowView(new WindowDataProfiles(), new WindowDataProfilesModel(ResourceService.DataProfiles), true);
    }

    private void ActionAbout(object objParam)
    {
        ViewManager.ShowView(new AboutWindow(), AppProduct, true);
    }

    private void ActionCheckVersion(object objParam)
    {
        ZoneApplication.Current.Services.Locate<IAppUpdateService>().ShowDialog();
    }

    private void ActionManageLicenses(object objParam)
    {
        LicenseManager.Show(AppLicenses, AppProduct);
    }

    private void ActionDocumentOpen(object objParam)
    {
        // A string parameter preselects that file name in the dialog.
        var messageOpenFile = new MsgShowOpenFile()
        {
            Title = "Open Document",
            Filter = "Delimited Files (*.csv;*.tsv;*.txt)|*.csv;*.tsv;*.txt|All Files (*.*)|*.*",
            InitialDirectory = AppFacilities.GetLastLocation(LAST_DOCUMENT_SETTING, Environment.SpecialFolder.Personal),
            FileName = objParam as string ?? string.Empty
        };

        // Opens only when the mediator handled the message and the user confirmed.
        if (ZoneApplication.Current.Mediator.SendOne(this, messageOpenFile) && messageOpenFile.Proceed)
            Document_Open(messageOpenFile.FileName);
    }

    private void ActionLocationOpen(object objParam)
    {
        var dialog = new OpenFolderDialog
        {
            Title = "Open Location",
            InitialDirectory = AppFacilities.GetLastLocation(LAST_LOCATION_SETTING, Environment.SpecialFolder.Personal)
        };

        if (dialog.ShowDialog() == true)
        {
            // The folder is remembered before the panel opens it.
            AppFacilities.UserSettings[LAST_LOCATION_SETTING] = dialog.FolderName;
            // Showing navigation first makes SuperPanel create the panel model, so the cast below
            // gets a value.
            SuperPanelType = SuperPanelType.Navigation;
            ((PanelNavigationModel)SuperPanel!).OpenLocation(dialog.FolderName);
        }
    }

    private void ActionOperationStart(object objParam)
    {
        // The proxy manager is checked before the executor is built.
        ResourceService.CheckProxyManager();

        // Source profiles are resolved with the current setting, and relative paths use the source
        // file's folder, or an empty string when it has none.
        var executor = _operationHost.Operation_CreateExecuter(new OperationContext
        {
            FuncResolveProfile = ResolveProfile,
            WorkingDirectory = Path.GetDirectoryName(Exchange.FileNameSource) ?? string.Empty
        });

        // A null executor means the operation could not be built, and nothing is queued.
        if (executor != null)
            StartProcessing(_operationHost.Operation.GetType(), executor);
    }

    private void StopProcess(CurrentProcessItem process)
    {
        // A queued task is taken out and reported here; a running one stops at its next row
        var queued = !process.Tracker.Running;
        // Running is read once before the kill, so both checks act on the same state.
        if (queued)
            ResourceService.OperationProcessor.KillCleanTask(process.Tracker);

        // Cancels queued and running tasks alike.
        process.Tracker.Cancel();
        if (queued)
        {
            process.Completed();
            ShowMessage(process.Outcome(out var level), level);
        }
    }

    private void ActionProxyConfigEdit(object objParam)
    {
        var resources = ResourceService;
        // The edit callback copies the edited collection into the shared proxy configuration.
        var model = new WindowProxyConfigEditModel
        {
            Parameters = new ProxyEditParams(resources.ProxyConfig, collection => resources.ProxyConfig.SetFromCopy(collection))
        };

        ViewManager.ShowView(new WindowProxyConfigEdit(), model, true);
        // Disposed after the dialog returns, whichever way it was closed.
        model.Dispose();
    }

    private void ActionOptions(object objParam)
    {
        var model = new WindowOptionsModel();
        // Defaults and settings are reloaded only when the dialog returns true.
        if (ViewManager.ShowView(new WindowOptions(), model, true) == true)
        {
            ResourceService.RefreshDefaultValues();
            ResourceService.RefreshSettings();
        }

        model.Dispose();
    }

    private void ActionCheckNetwork(object objParam)
    {
        var internet = ZoneApplication.Current.Services.Locate<IInternetEnvironmentService>();
        // The service's message is shown as a success when the connection was reached, otherwise
        // as a warning.
        var reached = internet.CheckConnection(out var message);
        ShowMessage(message, reached ? MessageLevel.Success : MessageLevel.Warning);
    }

    #endregion
}
