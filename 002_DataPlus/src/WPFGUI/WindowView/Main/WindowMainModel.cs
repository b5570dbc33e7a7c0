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
/// The main window: the document (a delimited file) with its preview, the operation run over it, the panels beside it,
/// the running operations and the messages they leave.
/// </summary>
public class WindowMainModel : BaseWindowViewModel, IDocumentContainer, IMessageBarHost
{
    private const int PREVIEW_ROW_COUNT = 1000;
    private const string LAST_DOCUMENT_SETTING = "Application/LastDocumentOpened";
    private const string LAST_LOCATION_SETTING = "Application/LastLocationOpened";

    private readonly ZoneBase _zone;
    private readonly DataPreviewDualModel _previewSource = new();
    private readonly OperationHostModel _operationHost;
    private readonly ObservableCollection<CurrentProcessItem> _processes = new();
    private readonly ObservableCollection<MessageItem> _messages = new();
    private readonly DispatcherTimer _timerProcesses;

    private PanelNavigationModel? _panelNavigation;
    private SuperPanelType _superPanelType;
    private object? _subPanel;

    private StageTable _previewData = new();
    private MergeColumnCollection _mergeColumnsSource = new();
    private MergeColumnCollection _mergeColumnsMerged = new();
    private MergeColumnCollection _mergeColumnsPresent = new();
    private int _loadCount;
    private string? _loadedSource;
    private bool _outputChosen;
    private readonly HashSet<string> _outputAdded = new(StringComparer.OrdinalIgnoreCase);
    private bool _refreshingPresentation;
    private bool _processorStarted;

    private MessageItem? _messageBar;
    private bool _messageHistoryOpen;

    private RelayCommand? _cmdMessageBarClose;
    private RelayCommand? _cmdShowNavigationPanel;
    private RelayCommand? _cmdShowDocumentProperties;
    private RelayCommand? _cmdDetailCloseCurrent;
    private RelayCommand? _cmdLocationOpen;
    private RelayCommand? _cmdDocumentOpen;
    private RelayCommand? _cmdDocumentReload;
    private RelayCommand? _cmdGridAutoSizeColumnWidth;
    private RelayCommand? _cmdGridZoom;
    private RelayCommand? _cmdGridAutoSizeRowHeight;
    private RelayCommand? _cmdShowInstruction;
    private RelayCommand? _cmdOperationStart;
    private RelayCommand? _cmdOperationStop;
    private RelayCommand? _cmdProxyConfigEdit;
    private RelayCommand? _cmdDataProfilesEdit;
    private RelayCommand? _cmdOptions;
    private RelayCommand? _cmdAbout;
    private RelayCommand? _cmdCheckNetwork;
    private RelayCommand? _cmdCheckVersion;
    private RelayCommand? _cmdManageLicenses;

    public WindowMainModel()
    {
        // The window's zone: its panels find the document through it
        _zone = new ZoneBase(ZoneApplication.Current);
        _zone.Services.Register<IDocumentContainer>(this);

        _operationHost = new OperationHostModel(_zone);
        ApplyDefaultValues(_operationHost.Operation.Exchange);

        ResourceService.OperationProcessor.TaskStarting += OperationProcessor_TaskStarting;
        ResourceService.OperationProcessor.TaskComplete += OperationProcessor_TaskComplete;

        _timerProcesses = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(VisualTiming.TIME_SHOW_TASKS) };
        _timerProcesses.Tick += TimerProcesses_Tick;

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
        _zone.Services.Register<IDocumentContainer>(null);

        base.DisposeObject();
    }

    #region Services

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
            if (SetAndNotify(ref _superPanelType, value))
                RaisePropertyChanged(nameof(SuperPanel));
        }
    }

    public object? SuperPanel
    {
        get
        {
            if (_superPanelType != SuperPanelType.Navigation)
                return null;

            return _panelNavigation ??= new PanelNavigationModel(_zone);
        }
    }

    public object? SubPanel
    {
        get => _subPanel;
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

    public DefinitionExchange Exchange => _operationHost.Operation.Exchange;

    public StageTable PreviewData => _previewData;

    public MergeColumnCollection MergeColumnsSource => _mergeColumnsSource;

    public MergeColumnCollection MergeColumnsMerged => _mergeColumnsMerged;

    public MergeColumnCollection MergeColumnsPresent => _mergeColumnsPresent;

    public DataPreviewDualModel PreviewSource => _previewSource;

    public string DocumentTitle => string.IsNullOrEmpty(Exchange.FileNameSource)
        ? AppProduct.ProductName
        : Path.GetFileName(Exchange.FileNameSource) + " - " + AppProduct.ProductName;

    public void Document_Open(string documentPath)
    {
        if (string.IsNullOrEmpty(documentPath))
            return;

        ResourceService.MRUFilesDocument.Add(documentPath);
        AppFacilities.UpdateLastLocation(LAST_DOCUMENT_SETTING, documentPath);

        // A new file name reloads through the definition's change event; the same one is read again here
        var loadCount = _loadCount;
        Exchange.FileNameSource = documentPath;
        if (loadCount == _loadCount)
            LoadSource();
    }

    /// <summary>
    /// Reads the first rows of the source file into the preview with the source delimiters.
    /// </summary>
    public void LoadSource()
    {
        _loadCount++;

        var exchange = Exchange;
        var previewData = new StageTable();
        var status = string.Empty;

        if (File.Exists(exchange.FileNameSource))
        {
            try
            {
                using (ISource source = DelimeterHelper.CreateSourceDescriptor(exchange.DelimitersSourceSource, exchange.FileNameSource, ResolveProfile).CreateSource(null))
                {
                    foreach (DataColumn column in source.OpenSchema())
                        previewData.Columns.AddNewCopy(column);

                    var row = new SourceData();
                    while (previewData.Rows.Count < PREVIEW_ROW_COUNT && source.FetchRow(row))
                        previewData.AddRow(row);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is UnauthorizedAccessException)
            {
                previewData = new StageTable();
                status = "The file could not be read: " + ex.Message;
            }
        }
        else if (!string.IsNullOrEmpty(exchange.FileNameSource))
        {
            status = "The file " + exchange.FileNameSource + " does not exist.";
        }

        _previewData = previewData;
        _mergeColumnsSource = new MergeColumnCollection(previewData.Columns);
        if (!string.Equals(_loadedSource, exchange.FileNameSource, StringComparison.OrdinalIgnoreCase))
        {
            // A new document: its output columns are not chosen yet
            _loadedSource = exchange.FileNameSource;
            _outputChosen = false;
            _outputAdded.Clear();
        }

        _previewSource.PreviewData = previewData;
        _previewSource.StatusMessageSource = status;
        if (_previewSource.CellCurrent.Bounds.TopRow >= previewData.Rows.Count)
            _previewSource.CellCurrent = new CellSelection();
        _operationHost.SourceDataChanged();

        RefreshPresentation();
        RaisePropertyChanged(nameof(PreviewData));
        RaisePropertyChanged(nameof(DocumentTitle));
    }

    /// <summary>
    /// Merges the operation's columns into the source columns and presents the output columns.
    /// </summary>
    public void RefreshPresentation()
    {
        if (_refreshingPresentation)
            return;

        _refreshingPresentation = true;
        try
        {
            var merged = new MergeColumnCollection(_previewData.Columns);
            _operationHost.UpdateMerged(merged);
            _mergeColumnsMerged = merged;
            _operationHost.MergeDataChanged();

            // Every column of a new document goes to the output until the user chooses; a column the operation adds is
            // written too, unless the user took it out. A column the operation no longer adds leaves the output; a source
            // column the file no longer has (other delimiters or header row) starts the output again from every column.
            var output = Exchange.ColumnsOutput;
            if (_previewData.Columns.Count > 0)
            {
                output.Remove(columnRef => columnRef.DataColumn.OutputAction != MergeColumn.MergeType.Source && merged.FindByName(columnRef.Name) == null);
                if (output.IndexOf(columnRef => merged.FindByName(columnRef.Name) == null) != -1)
                {
                    output.Clear();
                    _outputChosen = false;
                }
            }
            if (output.Count == 0 && !_outputChosen)
                output.LoadFrom(_mergeColumnsSource.Select(column => new ColumnRef(column)));

            var added = merged.Where(column => column.OutputAction == MergeColumn.MergeType.PlusNew).ToList();
            _outputAdded.IntersectWith(added.Select(column => column.Name));
            foreach (var column in added.Where(column => _outputAdded.Add(column.Name)))
            {
                if (output.IndexOf(columnRef => string.Equals(columnRef.Name, column.Name, StringComparison.OrdinalIgnoreCase)) == -1)
                    output.Add(new ColumnRef(column));
            }

            // The grid shows the output columns, in their order
            var present = new MergeColumnCollection();
            foreach (var columnRef in output)
            {
                var column = merged.FindByName(columnRef.Name);
                if (column != null && present.FindID(column.ID) == null)
                    present.Add(column.Name, column);
            }
            _mergeColumnsPresent = present;

            _previewSource.PresentationColumns = present;
            _operationHost.PresentDataChanged();
            _previewSource.PresentDataChanged();
            (SubPanel as PanelDocumentPropertiesModel)?.RefreshColumns();
        }
        finally
        {
            _refreshingPresentation = false;
        }
    }

    /// <summary>
    /// The output columns chosen in the document properties, taken in one change.
    /// </summary>
    public void SetOutputColumns(IEnumerable<ColumnRef> columns)
    {
        _outputChosen = true;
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
        if (!Exchange.DelimitersSourceSource.ProfilesEnabled)
            return null;

        return ResourceService.DataProfiles.FirstOrDefault(profile => string.Equals(profile.Extension, extension, StringComparison.OrdinalIgnoreCase));
    }

    private void ApplyDefaultValues(DefinitionExchange exchange)
    {
        var defaults = ResourceService.DefaultValues;
        exchange.DelimitersSourceSource.MaxCellSize = defaults.MaxCellSize;
        exchange.DelimetersOutput.Encoding = defaults.Encoding;
    }

    #endregion

    #region Processing

    public ObservableCollection<CurrentProcessItem> Processes => _processes;

    public bool HasProcesses => _processes.Count > 0;

    public IOperationMonitor StartProcessing(Type typeSource, OperationExecutor_Base operationExecutor)
    {
        var processor = ResourceService.OperationProcessor;
        var tracker = processor.QueueCleanTask(operationExecutor);

        if (!_processorStarted)
        {
            _processorStarted = true;
            processor.StartProcessing();
        }

        return tracker;
    }

    private void OperationProcessor_TaskStarting(OperationExecuteManager sender, TaskOperationEventEventArgs args)
    {
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            _processes.Add(new CurrentProcessItem(args.Tracker, Path.GetFileName(Exchange.FileNameOutput)));
            _timerProcesses.Start();
            RaisePropertyChanged(nameof(HasProcesses));
        });
    }

    private void OperationProcessor_TaskComplete(OperationExecuteManager sender, TaskOperationEventEventArgs args)
    {
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            var item = _processes.FirstOrDefault(process => process.Tracker == args.Tracker);
            if (item != null)
            {
                item.Completed();
                ShowMessage(item.Outcome(out var level), level);
            }

            CommandManager.InvalidateRequerySuggested();
        });
    }

    private void TimerProcesses_Tick(object? sender, EventArgs e)
    {
        foreach (var item in _processes.ToList())
        {
            item.Refresh();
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
        _messages.Insert(0, message);
        MessageBar = message;
    }

    public void CloseMessageBar()
    {
        MessageBar = null;
    }

    public void ShowMessageHistoryPopup(bool show)
    {
        IsMessageHistoryOpen = show && _messages.Count > 0;
    }

    #endregion

    #region Closing

    public bool ConfirmClose()
    {
        var running = _processes.Where(process => !process.IsCompleted).ToList();
        if (running.Count > 0)
        {
            var messageConfirm = new MsgActionConfirmSingle()
            {
                Name = "Confirm Close",
                Message = "An operation is still running. Stop it and close?"
            };

            ZoneApplication.Current.Mediator.SendOne(this, messageConfirm);
            if (!messageConfirm.Proceed)
                return false;

            foreach (var process in running)
                StopProcess(process);
        }

        _operationHost.SaveSettings();
        return true;
    }

    #endregion

    #region Commands

    public ICommand CommandMessageBarClose => _cmdMessageBarClose ??= new RelayCommand(_ => CloseMessageBar(), _ => MessageBar != null);

    public ICommand CommandShowNavigationPanel => _cmdShowNavigationPanel ??= new RelayCommand(_ =>
        SuperPanelType = SuperPanelType == SuperPanelType.Navigation ? SuperPanelType.None : SuperPanelType.Navigation);

    public ICommand CommandShowDocumentProperties => _cmdShowDocumentProperties ??= new RelayCommand(_ =>
    {
        if (SubPanel is not PanelDocumentPropertiesModel)
            SubPanel = new PanelDocumentPropertiesModel(this);
    });

    public ICommand CommandDetailCloseCurrent => _cmdDetailCloseCurrent ??= new RelayCommand(_ => SubPanel = null, _ => SubPanel != null);

    public ICommand CommandLocationOpen => _cmdLocationOpen ??= new RelayCommand(ActionLocationOpen);

    public ICommand CommandDocumentOpen => _cmdDocumentOpen ??= new RelayCommand(ActionDocumentOpen);

    public ICommand CommandDocumentReload => _cmdDocumentReload ??= new RelayCommand(_ => LoadSource(), _ => File.Exists(Exchange.FileNameSource));

    public ICommand CommandGridAutoSizeColumnWidth => _cmdGridAutoSizeColumnWidth ??= new RelayCommand(
        objParam => new CmdActionAutoSizeColumnWidth().Execute(new ActionContext(_previewSource), objParam),
        objParam => CmdActionAutoSizeColumnWidth.CanExecute(new ActionContext(_previewSource), objParam));

    public ICommand CommandGridZoom => _cmdGridZoom ??= new RelayCommand(
        objParam => new CmdActionZoom().Execute(new ActionContext(_previewSource), objParam),
        objParam => CmdActionZoom.CanExecute(new ActionContext(_previewSource), objParam));

    public ICommand CommandGridAutoSizeRowHeight => _cmdGridAutoSizeRowHeight ??= new RelayCommand(
        objParam => new CmdActionSetLineHeightMode().Execute(new ActionContext(_previewSource), objParam),
        objParam => CmdActionSetLineHeightMode.CanExecute(new ActionContext(_previewSource), objParam));

    public ICommand CommandShowInstruction => _cmdShowInstruction ??= new RelayCommand(_ => ViewManager.ShowView(new WindowGuide(), null, true));

    public ICommand CommandOperationStart => _cmdOperationStart ??= new RelayCommand(ActionOperationStart, _ => _operationHost.CanExecute());

    public ICommand CommandOperationStop => _cmdOperationStop ??= new RelayCommand(
        _ => _processes.Where(process => !process.IsCompleted).ToList().ForEach(StopProcess),
        _ => _processes.Any(process => !process.IsCompleted));

    public ICommand CommandProxyConfigEdit => _cmdProxyConfigEdit ??= new RelayCommand(ActionProxyConfigEdit);

    public ICommand CommandActionDataProfilesEdit => _cmdDataProfilesEdit ??= new RelayCommand(_ =>
        ViewManager.ShowView(new WindowDataProfiles(), new WindowDataProfilesModel(ResourceService.DataProfiles), true));

    public ICommand CommandActionOptions => _cmdOptions ??= new RelayCommand(ActionOptions);

    public ICommand CommandActionAbout => _cmdAbout ??= new RelayCommand(_ =>
        ViewManager.ShowView(new AboutWindow(), AppProduct, true));

    public ICommand CommandCheckNetwork => _cmdCheckNetwork ??= new RelayCommand(ActionCheckNetwork);

    public ICommand CommandCheckVersion => _cmdCheckVersion ??= new RelayCommand(_ =>
        ZoneApplication.Current.Services.Locate<IAppUpdateService>().ShowDialog());

    public ICommand CommandActionManageLicenses => _cmdManageLicenses ??= new RelayCommand(_ =>
        LicenseManager.Show(AppLicenses, AppProduct));

    #endregion

    #region Actions

    private void ActionDocumentOpen(object objParam)
    {
        var messageOpenFile = new MsgShowOpenFile()
        {
            Title = "Open Document",
            Filter = "Delimited Files (*.csv;*.tsv;*.txt)|*.csv;*.tsv;*.txt|All Files (*.*)|*.*",
            InitialDirectory = AppFacilities.GetLastLocation(LAST_DOCUMENT_SETTING, Environment.SpecialFolder.Personal),
            FileName = objParam as string ?? string.Empty
        };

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
            AppFacilities.UserSettings[LAST_LOCATION_SETTING] = dialog.FolderName;
            SuperPanelType = SuperPanelType.Navigation;
            ((PanelNavigationModel)SuperPanel!).OpenLocation(dialog.FolderName);
        }
    }

    private void ActionOperationStart(object objParam)
    {
        var resources = ResourceService;
        resources.CheckProxyManager();

        var executor = _operationHost.Operation_CreateExecuter(new OperationContext
        {
            FuncResolveProfile = ResolveProfile,
            WorkingDirectory = Path.GetDirectoryName(Exchange.FileNameSource) ?? string.Empty
        });

        if (executor != null)
            StartProcessing(_operationHost.Operation.GetType(), executor);
    }

    private void StopProcess(CurrentProcessItem process)
    {
        // A task still in the queue is taken out (it never completes, so it is reported here); a running one stops at its next row
        var queued = !process.Tracker.Running;
        if (queued)
            ResourceService.OperationProcessor.KillCleanTask(process.Tracker);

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
        var model = new WindowProxyConfigEditModel
        {
            Parameters = new ProxyEditParams(resources.ProxyConfig, collection => resources.ProxyConfig.SetFromCopy(collection))
        };

        ViewManager.ShowView(new WindowProxyConfigEdit(), model, true);
        model.Dispose();
    }

    private void ActionOptions(object objParam)
    {
        var model = new WindowOptionsModel();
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
        var reached = internet.CheckConnection(out var message);
        ShowMessage(message, reached ? MessageLevel.Success : MessageLevel.Warning);
    }

    #endregion
}
