/*
 * Lets the user configure a web API request that fills table columns, and keeps the attached
 * OperationDefinition_FillRemote in step with that setup. The setup is a URL template, a body
 * template, a list of headers and a mapping from response paths to columns. A test fetch starts a
 * background action for the current preview row and loads the returned response paths into the
 * column map's source list. A preview fetch does the same for the visible rows and hands the
 * returned cells to the parent host's CellOverlayHighlightEffect. Both fetches run through
 * Messenger trackers; completions are sent back to the dispatcher and count only while their
 * tracker is still the stored one. PeriodCallback turns scrolling and mapping edits into delayed
 * automatic previews, and UpdateMerged marks which merge columns the mapping overlays or adds.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DataApp.Shared.Engine.Exchange.Stage;
using DataPlus.Engine.DataEnhancement.Actions;
using DataPlus.Engine.DataEnhancement.Constant;
using DataPlus.Engine.DataEnhancement.Helper;
using DataPlus.Engine.Exchange.Merge;
using DataPlus.Engine.Operation.Definition;
using DataPlus.Engine.Operation.Definition.Shared;
using DataPlus.WPFGUI.Model;
using DataPlus.WPFGUI.ViewControl.ColumnMapExternal.Events;
using DataPlus.WPFGUI.ViewControl.ColumnMapExternal.Model;
using DataPlus.WPFGUI.WindowView.Main.Panel.Effects;
using ICSharpCode.AvalonEdit.Document;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture;
using ZoneManager = WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ListSync;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using DataPlus.WPFGUI.WindowView.Main.Interface;
using Core = WelmeLio.Core;

namespace DataPlus.WPFGUI.WindowView.Main.Panel;

public class Operation_FillRemoteModel : Shared.Operation_BaseModel<OperationDefinition_FillRemote>
{
    /// <summary>
    /// Both editors exist before SettingsLoad puts the stored text into them. Their TextChanged
    /// handlers return early while Operation is null, and OperationChanged later copies the editor
    /// text into the operation.
    /// </summary>
    public Operation_FillRemoteModel(ZoneManager.ZoneBase zoneParent, IPanelHost parentPanel) : base(zoneParent, parentPanel)
	{
		// Setup
		_textDocumentURL = new TextDocument();
		_textDocumentURL.TextChanged += _textDocumentURL_TextChanged;
        // A size limit of zero keeps no undo history in the URL editor; the body editor below is
        // set up the same way.
        _textDocumentURL.UndoStack.SizeLimit = 0;

        _textDocumentBody = new TextDocument();
		_textDocumentBody.TextChanged += _textDocumentBody_TextChanged;
		_textDocumentBody.UndoStack.SizeLimit = 0;

		// Setup data sources
        SettingsLoad();

        // Only GET and POST are offered, each with the same value and display text; BodyEnabled is
        // keyed to the exact value "GET".
        _httpVerbs = new List<ListEntry<string>>(
            [
                new ListEntry<string>("GET", "GET"),
                new ListEntry<string>("POST", "POST")
            ]);

        _exchangeDialects = Enum<Dialect>.GetDisplayList().ToList();
        // Each RequestHeader is wrapped in a selectable item for the header grid. The list is
        // filled from the operation's headers by the adaptor created in OperationChanged, not
        // here.
        _headerItems = new BoundItemCollectionSelect<RequestHeader, Core.MVVM.ViewModel.BoundTypes.ItemSelect<RequestHeader>>(rule => new Core.MVVM.ViewModel.BoundTypes.ItemSelect<RequestHeader>(rule));
        _sourceColumnView = new ColumnSourceCollection(false);
        _columnMapModel = new ViewControl.ColumnMapExternal.ColumnMapExternalControlModel();
        // Both mapping events rebuild Operation.ResultMap from the whole selected mapping, so
        // adding, removing or editing one entry always yields a full copy.
        _columnMapModel.ViewMapSelected.CollectionChanged += ViewMapSelected_CollectionChanged;
        _columnMapModel.ViewMapSelected.MapItemChanged += ViewMapSelected_MapItemChanged;
        // Starting from the current change count keeps PeriodCallback from treating the initial
        // mapping as a fresh edit and scheduling a preview right away.
        _lastRefreshColumnVersion = _columnMapModel.ViewMapSelected.ChangeCount;

		// Test
		InDesignMode();
	}

    /// <summary>
    /// Detaches exactly the handlers added in the constructor. The map model and both editors then
    /// hold no delegates pointing back at this instance, and the source column view is unlinked
    /// from the preview data.
    /// </summary>
    protected override void DisposeObject()
    {
        _columnMapModel.ViewMapSelected.CollectionChanged -= ViewMapSelected_CollectionChanged;
        _columnMapModel.ViewMapSelected.MapItemChanged -= ViewMapSelected_MapItemChanged;

        _textDocumentURL.TextChanged -= _textDocumentURL_TextChanged;
        _textDocumentBody.TextChanged -= _textDocumentBody_TextChanged;

        _sourceColumnView.SourceColumns = null;

        base.DisposeObject();
    }
    
    #region Public properties

    public override string Title => "Fill Web API";

    public TextDocument TextURL => _textDocumentURL;

    public TextDocument TextBody => _textDocumentBody;

    public ColumnSourceCollection ColumnsView => _sourceColumnView;

    public BoundItemCollectionSelect<RequestHeader, Core.MVVM.ViewModel.BoundTypes.ItemSelect<RequestHeader>> HeaderItems => _headerItems;

    /// <summary>
    /// A change also runs ValueChanged_Refresh, which flags a refetch only when automatic preview
    /// is on. The host is then asked to rebuild its preview so the overlay shows or hides changed
    /// cells.
    /// </summary>
    public bool ShowChanges
    {
        get { return _showChanges; }
        set
        {
            if (SetAndNotifyChanged(ref _showChanges, value, nameof(ShowChanges), ValueChanged_Refresh))
            {
                // Show changes changed
                (Parent as OperationHostModel)?.UpdatePreview();
            }
        }
    }

    /// <summary>
    /// Unlike ShowChanges, this setter does not flag a refetch; it only asks the host to redraw the
    /// preview. UpdatePreviewEffect copies the value into the overlay effect.
    /// </summary>
    public bool HighlightChanges
    {
        get { return _highlightChanges; }
        set
        {
            if (SetAndNotify(ref _highlightChanges, value, nameof(HighlightChanges)))
            {
                // Show changes changed
                (Parent as OperationHostModel)?.UpdatePreview();
            }
        }
    }

    /// <summary>
    /// While this is on, PeriodCallback starts previews by itself and the manual Preview command is
    /// disabled. A change runs ValueChanged_Refresh, so turning it on with ShowChanges set
    /// schedules a preview.
    /// </summary>
    public bool AutomaticPreview
    {
        get { return _automaticPreview; }
        set { SetAndNotifyChanged(ref _automaticPreview, value, nameof(AutomaticPreview), ValueChanged_Refresh); }
    }

    public IEnumerable<ListEntry<string>> HTTPVerbs => _httpVerbs;

    public IEnumerable<ListEntry<Dialect>> Dialects => _exchangeDialects;

    public ViewControl.ColumnMapExternal.ColumnMapExternalControlModel ColumnMapModel => _columnMapModel;

    /// <summary>
    /// The caret and selection properties of both editors are bound from the view. The
    /// insert-variable commands read them to decide where the placeholder text goes.
    /// </summary>
    public int URLPosition
    {
        get => _intURLPosition;
        set => SetAndNotify(ref _intURLPosition, value, nameof(URLPosition));
    }

    public int URLSelectionStart
    {
        get => _intURLSelStart;
        set => SetAndNotify(ref _intURLSelStart, value, nameof(URLSelectionStart));
    }

    public int URLSelectionLength
    {
        get => _intURLSelLength;
        set => SetAndNotify(ref _intURLSelLength, value, nameof(URLSelectionLength));
    }

    public int BodyPosition
    {
        get => _intBodyPosition;
        set => SetAndNotify(ref _intBodyPosition, value, nameof(BodyPosition));
    }

    public int BodySelectionStart
    {
        get => _intBodySelStart;
        set => SetAndNotify(ref _intBodySelStart, value, nameof(BodySelectionStart));
    }

    public int BodySelectionLength
    {
        get => _intBodySelLength;
        set => SetAndNotify(ref _intBodySelLength, value, nameof(BodySelectionLength));
    }

    /// <summary>
    /// The body can only be edited for verbs other than the exact text "GET", so POST enables it.
    /// OperationPropertyChanged re-raises this property when the verb changes.
    /// </summary>
    public bool BodyEnabled => Operation.RequestVerb != "GET";

    /// <summary>
    /// Assigning a different tracker first cancels the one already stored. That makes assigning
    /// null the way a running test fetch is stopped, and a new start always cancels the earlier
    /// one. FetchRunning is raised with every change.
    /// </summary>
    public ITracker? TaskFetchSingleAction
    {
        get => _taskFetchSingleAction;
        private set
        {
            if (!Equals(_taskFetchSingleAction, value))
            {
                if (_taskFetchSingleAction != null)
                {
                    _taskFetchSingleAction.Cancel();
                    _taskFetchSingleAction = null;
                }

                // Store
                _taskFetchSingleAction = value;

                RaisePropertyChanged(nameof(FetchRunning));
                RaisePropertyChanged(nameof(TaskFetchSingleAction));
            }
        }
    }

    /// <summary>
    /// Same replace-and-cancel rule as TaskFetchSingleAction, applied to the preview fetch. Only
    /// one preview request is live at a time.
    /// </summary>
    public ITracker? TaskFetchPreviewAction
    {
        get => _taskFetchPreviewAction;
        private set
        {
            if (!Equals(_taskFetchPreviewAction, value))
            {
                if (_taskFetchPreviewAction != null)
                {
                    _taskFetchPreviewAction.Cancel();
                    _taskFetchPreviewAction = null;
                }

                // Store
                _taskFetchPreviewAction = value;
                
                RaisePropertyChanged(nameof(FetchRunning));
                RaisePropertyChanged(nameof(TaskFetchPreviewAction));
            }
        }
    }

    /// <summary>
    /// True while either tracker is stored. PeriodCallback waits for this to be false before it
    /// starts an automatic preview.
    /// </summary>
    public bool FetchRunning => TaskFetchSingleAction != null || TaskFetchPreviewAction != null;

    public bool FetchHasStatus => !string.IsNullOrEmpty(_fetchMessage);

    public string FetchMessage
    {
        get => _fetchMessage;
        set
        {
            if (SetAndNotify(ref _fetchMessage, value, nameof(FetchMessage)))
            {
                // Properties
                RaisePropertyChanged(nameof(FetchHasStatus));
            }
        }
    }

    public int FetchCountTotal
    {
        get => _fetchCountTotal;
        set
        {
            if (SetAndNotify(ref _fetchCountTotal, value, nameof(FetchCountTotal)))
            {
                // Properties
                RaisePropertyChanged(nameof(FetchBalance));
            }
        }
    }

    /// <summary>
    /// Running cost of the rows fetched so far. For example, 120 counted rows at a CostPerRow of
    /// 0.05 gives 6.00. It is re-raised when the count or the operation's CostPerRow changes.
    /// </summary>
    public decimal FetchBalance => _fetchCountTotal * Operation.CostPerRow;

    /// <summary>
    /// The stored rows are zero-based and both ends are inclusive, while the text is one-based. For
    /// example, top 40 and bottom 64 show as "41-65". A dash means no preview overlay is active.
    /// </summary>
    public string PreviewRows
    {
        get
        {
            if (_topPreviewRow.HasValue && _bottomPreviewRow.HasValue)
            {
                return $"{_topPreviewRow.Value + 1}-{_bottomPreviewRow.Value + 1}";
            }

            return "-";
        }
    }

    public string TestRequestURL
    {
        get => _testRequestURL;
        set => SetAndNotify(ref _testRequestURL, value, nameof(TestRequestURL));
    }

    public string TestRequestBody
    {
        get => _testRequestBody;
        set => SetAndNotify(ref _testRequestBody, value, nameof(TestRequestBody));
    }

    public string TestResponse
    {
        get => _testResponse;
        set => SetAndNotify(ref _testResponse, value, nameof(TestResponse));
    }

    public string TestResponseBody
    {
        get => _testResponseBody;
        set => SetAndNotify(ref _testResponseBody, value, nameof(TestResponseBody));
    }

    /// <summary>
    /// Runs the cheap local checks before the base check: a parent host, non-empty URL text and at
    /// least one valid column mapping. ActionCanPreviewRequest and StartFetchPreviewAction reuse
    /// this gate.
    /// </summary>
    public override bool Operation_CanExecute(object? objParam)
    {
        if (Parent == null)
        {
            return false;
        }

        // URL is required
        if (string.IsNullOrEmpty(_textDocumentURL.Text))
        {
            return false;
        }

        // Must have at least 1 valid column mapping
        if (!_columnMapModel.ViewMapSelected.HaveValidMappings)
        {
            return false;
        }

        return base.Operation_CanExecute(objParam);
    }

    /// <summary>
    /// The adaptor ties the outgoing operation's header collection to _headerItems. It is disposed
    /// here so that later edits to the old headers no longer reach the grid.
    /// </summary>
    public override void OperationChanging()
    {
        if (Operation != null && _headerItemsAdaptor != null)
        {
            _headerItemsAdaptor.Dispose();
            _headerItemsAdaptor = null;
        }

        base.OperationChanging();
    }

    /// <summary>
    /// The editor text, loaded from view settings, overwrites the new operation's templates instead
    /// of being read from them. A fresh adaptor then mirrors the operation's headers into
    /// _headerItems, and the final true argument is passed through to it as given.
    /// </summary>
    public override void OperationChanged()
    {
        if (Operation != null)
        {
            Operation.RequestUrlTemplate = _textDocumentURL.Text;
            Operation.RequestPayloadTemplate = _textDocumentBody.Text;
            _headerItemsAdaptor =
                new ObservableToBoundAdaptor<RequestHeader, Core.MVVM.ViewModel.BoundTypes.ItemSelect<RequestHeader>>(
                    Operation.RequestHeaders, _headerItems, true);
        }

        base.OperationChanged();
    }

    /// <summary>
    /// Forwards the operation properties that derived values depend on: the verb drives BodyEnabled
    /// and CostPerRow drives FetchBalance.
    /// </summary>
    public override void OperationPropertyChanged(string propertyName)
    {
        switch (propertyName)
        {
            case nameof(OperationDefinition_FillRemote.RequestVerb):
                RaisePropertyChanged(nameof(BodyEnabled));
                break;
            case nameof(OperationDefinition_FillRemote.CostPerRow):
                RaisePropertyChanged(nameof(FetchBalance));
                break;
        }
    }
    
    #region Commands

    /// <summary>
    /// Each command is created on first access and cached in its field, so bindings always get the
    /// same instance.
    /// </summary>
    public ICommand CommandInsertURLVariable
    {
        get
        {
            return _cmdVariableInsertURL ?? (_cmdVariableInsertURL = new RelayCommand(ActionVariableInsertURL, CanVariableInsertURL));
        }
    }
    
    public ICommand CommandInsertBodyVariable
    {
        get
        {
            return _cmdVariableInsertBody ?? (_cmdVariableInsertBody = new RelayCommand(ActionVariableInsertBody, CanVariableInsertBody));
        }
    }

    public RelayCommand CommandAddHeader
    {
        get { return _relayCmdAddHeader ?? (_relayCmdAddHeader = new RelayCommand(ActionAddHeader, ActionCanAddHeader)); }
    }

    public RelayCommand CommandRemoveHeader
    {
        get { return _relayCmdRemoveHeader ?? (_relayCmdRemoveHeader = new RelayCommand(ActionRemoveHeader, ActionCanRemoveHeader)); }
    }

    public RelayCommand CommandMoveHeaderUp
    {
        get { return _relayCmdMoveHeaderUp ?? (_relayCmdMoveHeaderUp = new RelayCommand(ActionMoveHeaderUp, ActionCanMoveHeaderUp)); }
    }

    public RelayCommand CommandMoveHeaderDown
    {
        get { return _relayCmdMoveHeaderDown ?? (_relayCmdMoveHeaderDown = new RelayCommand(ActionMoveHeaderDown, ActionCanMoveHeaderDown)); }
    }

    public RelayCommand CommandTestRequest
    {
        get { return _relayCmdTestRequest ?? (_relayCmdTestRequest = new RelayCommand(ActionTestRequest, ActionCanTestRequest)); }
    }

    public RelayCommand CommandPreviewRequest
    {
        get { return _relayCmdPreviewRequest ?? (_relayCmdPreviewRequest = new RelayCommand(ActionPreviewRequest, ActionCanPreviewRequest)); }
    }

    public RelayCommand CommandPreviewClear
    {
        get { return _relayCmdPreviewClear ?? (_relayCmdPreviewClear = new RelayCommand(ActionPreviewClear, ActionCanPreviewClear)); }
    }

    public RelayCommand CommandCancelRequest
    {
        get { return _relayCmdCancelRequest ?? (_relayCmdCancelRequest = new RelayCommand(ActionCancelRequest, ActionCanCancelRequest)); }
    }

    public RelayCommand CommandCostReset
    {
        get { return _relayCmdCostReset ?? (_relayCmdCostReset = new RelayCommand(ActionCostReset, ActionCanCostReset)); }
    }

    #region Insert Variable

    /// <summary>
    /// Inserts the column's display name as a placeholder. For a column named City with nothing
    /// selected, "&lt;%City%&gt;" goes in at the caret. With a selection, the selected text is
    /// replaced instead. A parameter that is not a ColumnSource, or a column with an empty display
    /// name, changes nothing.
    /// </summary>
    private void ActionVariableInsertURL(object? objParam)
    {
        var strVariable = string.Empty;

        // Convert object to column
        if (objParam.GetParameter(default(ColumnSource)) is { } columnSource)
        {
            strVariable = columnSource.DisplayName;
        }
        
        // Variable
        if (!string.IsNullOrEmpty(strVariable))
        {
            if (_intURLSelLength > 0)
            {
                _textDocumentURL.Replace(_intURLSelStart, _intURLSelLength, $"<%{strVariable}%>");
            }
            else
            {
                _textDocumentURL.Insert(_intURLPosition, $"<%{strVariable}%>");
            }
        }
    }

    private bool CanVariableInsertURL(object? objParam)
    {
        return true;
    }

    /// <summary>
    /// Mirror of ActionVariableInsertURL for the body editor, using the body caret and selection
    /// values.
    /// </summary>
    private void ActionVariableInsertBody(object? objParam)
    {
        var strVariable = string.Empty;

        // Convert object to column
        if (objParam.GetParameter(default(ColumnSource)) is { } columnSource)
        {
            strVariable = columnSource.DisplayName;
        }

        // Variable
        if (!string.IsNullOrEmpty(strVariable))
        {
            if (_intBodySelLength > 0)
            {
                _textDocumentBody.Replace(_intBodySelStart, _intBodySelLength, $"<%{strVariable}%>");
            }
            else
            {
                _textDocumentBody.Insert(_intBodyPosition, $"<%{strVariable}%>");
            }
        }
    }

    private bool CanVariableInsertBody(object? objParam)
    {
        return true;
    }

    #endregion

    #region Headers

    /// <summary>
    /// The new header is added to the operation's collection, and the adaptor mirrors it into
    /// _headerItems. Events are held around the add and the selection, so the grid sees the new
    /// item already selected.
    /// </summary>
    private void ActionAddHeader(object? objParams)
    {
        var headerItem = new RequestHeader();

        // Start update
        _headerItems.HoldEvents();

        // Add new item
        Operation.RequestHeaders.Add(headerItem);

        // Select new header
        _headerItems.SetSelectedItems(item => item == headerItem);

        // Finish update
        _headerItems.ReleaseEvents();
    }

    private bool ActionCanAddHeader(object? objParam)
    {
        return true;
    }
    
    /// <summary>
    /// The selection is copied with ToList before anything is removed, because each removal changes
    /// the selected set being enumerated. Removal goes through the operation's collection, and the
    /// adaptor updates the grid.
    /// </summary>
    private void ActionRemoveHeader(object? objParams)
    {
        // Remove selected headers
        var removeList = _headerItems.GetSelectedItems().ToList();

        // Start update
        _headerItems.HoldEvents();

        // Remove from source
        foreach (var removeItem in removeList)
        {
            Operation.RequestHeaders.Remove(removeItem);
        }

        // Finish update
        _headerItems.ReleaseEvents();
    }

    private bool ActionCanRemoveHeader(object? objParam)
    {
        return _headerItems.SelectedCount > 0;
    }
    
    /// <summary>
    /// Selected indexes are copied to a list before moving, because each MoveItem reorders the
    /// collection. Each selected header is shifted one place up in the operation's collection.
    /// </summary>
    private void ActionMoveHeaderUp(object? objParams)
    {
    	// Start update
    	_headerItems.HoldEvents();

        foreach (var intIndex in _headerItems.GetSelectedIndexes(false).ToList())
        {
            if (_headerItems.ItemAt(intIndex) is RequestHeader)
            {
                Operation.RequestHeaders.MoveItem(intIndex, -1);
            }
        }

        // Finish update
        _headerItems.ReleaseEvents();
    }

    private bool ActionCanMoveHeaderUp(object? objParam)
    {
        return _headerItems.SelectionCanMoveUp();
    }

    /// <summary>
    /// Same as moving up but with an offset of +1. GetSelectedIndexes is called with true here
    /// instead of false.
    /// </summary>
    private void ActionMoveHeaderDown(object? objParams)
    {
    	// Start update
    	_headerItems.HoldEvents();

        foreach (var intIndex in _headerItems.GetSelectedIndexes(true).ToList())
        {
            if (_headerItems.ItemAt(intIndex) is RequestHeader)
            {
                Operation.RequestHeaders.MoveItem(intIndex, 1);
            }
        }

        // Finish update
        _headerItems.ReleaseEvents();
    }

    private bool ActionCanMoveHeaderDown(object? objParam)
    {
        return _headerItems.SelectionCanMoveDown();
    }

    #endregion

    #region Test Request

    private void ActionTestRequest(object? objParams)
    {
        StartFetchSingleAction();
    }

    /// <summary>
    /// A test fetch needs at least one preview row to read values from, URL text, and no test fetch
    /// already running. The mapping is not required here, because the test itself supplies the
    /// paths to map.
    /// </summary>
    private bool ActionCanTestRequest(object? objParam)
    {
        // Require at least 1 row
        if (PreviewData == null || PreviewData.Rows.Count == 0)
        {
            return false;
        }

        // URL is required
        if (string.IsNullOrEmpty(_textDocumentURL.Text))
        {
            return false;
        }

        if (TaskFetchSingleAction != null)
        {
            return false;
        }

        return true;
    }

    #endregion
    
    #region Preview Request

    private void ActionPreviewRequest(object? objParams)
    {
        StartFetchPreviewAction();
    }

    /// <summary>
    /// Manual preview is only offered when automatic preview is off, the operation passes
    /// Operation_CanExecute, and no preview fetch is running.
    /// </summary>
    private bool ActionCanPreviewRequest(object? objParam)
    {
        if (_automaticPreview)
        {
            return false;
        }

        if (!Operation_CanExecute(null))
        {
            return false;
        }

        if (TaskFetchPreviewAction != null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Removes the overlay's data, columns and cells and forgets the previewed row range. This only
    /// happens when the host's fill highlight is a CellOverlayHighlightEffect; the host is then
    /// told the sub panel changed so the grid redraws.
    /// </summary>
    private void ActionPreviewClear(object? objParams)
    {
        if (Parent is OperationHostModel parent &&
            parent.FillHighlight is CellOverlayHighlightEffect overlayHighlight)
        {
            overlayHighlight.DataSource = null;
            overlayHighlight.PresentationColumns = null;
            overlayHighlight.Overlay = null;
            _topPreviewRow = null;
            _bottomPreviewRow = null;

            // Update
            RaisePropertyChanged(nameof(PreviewRows));

            parent.SubPanelChanged();
        }
    }

    private bool ActionCanPreviewClear(object? objParam)
    {
        return (_topPreviewRow != null && _bottomPreviewRow != null);
    }

    #endregion
    
    #region Cancel Request

    /// <summary>
    /// Both stops go through the tracker setters, which cancel whatever tracker is stored.
    /// </summary>
    private void ActionCancelRequest(object? objParams)
    {
        StopFetchSingleAction();
        StopFetchPreviewAction();
    }

    private bool ActionCanCancelRequest(object? objParam)
    {
        return TaskFetchSingleAction != null || TaskFetchPreviewAction != null;
    }

    #endregion
    
    #region Cost
        
    /// <summary>
    /// Resetting the count through the property also re-raises FetchBalance, so the shown cost
    /// drops to zero.
    /// </summary>
    private void ActionCostReset(object? objParams)
    {
        FetchCountTotal = 0;
    }

    private bool ActionCanCostReset(object? objParam)
    {
        return (FetchCountTotal > 0);
    }

    #endregion
    
    #endregion

    #endregion
    
    #region Event handlers

    /// <summary>
    /// Keeps the operation's URL template equal to the editor text on every keystroke while an
    /// operation is attached.
    /// </summary>
    private void _textDocumentURL_TextChanged(object? sender, EventArgs e)
    {
        if (Operation == null)
        {
            return;
        }

        Operation.RequestUrlTemplate = _textDocumentURL.Text;
    }

    private void _textDocumentBody_TextChanged(object? sender, EventArgs e)
    {
        if (Operation == null)
        {
            return;
        }

        Operation.RequestPayloadTemplate = _textDocumentBody.Text;
    }

    /// <summary>
    /// The result map is rebuilt in full from every selected mapping item, each as an ExternalPath
    /// and ColumnName pair. The document is then marked changed, and a refetch is flagged only when
    /// both automatic preview and show changes are on.
    /// </summary>
    private void ViewMapSelected_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Update match list
        Operation.ResultMap.Load(from col in _columnMapModel.ViewMapSelected
                                 select new ColumnMap { ExternalPath = col.Model.ExternalPath, ColumnName = col.Model.ColumnName });

        // Dirty
        DocumentContainer?.OperationDataChanged();

        // Mark needs refresh
        _previewRefreshNeeded = _automaticPreview && _showChanges;
    }

    /// <summary>
    /// Edits to a single mapping item are handled exactly like collection changes, with a full
    /// rebuild of the result map.
    /// </summary>
    private void ViewMapSelected_MapItemChanged(ColumnMapItemCollection sender, MapItemChangedEventArgs args)
    {
        // Update match list
        Operation.ResultMap.Load(from col in _columnMapModel.ViewMapSelected
                                 select new ColumnMap { ExternalPath = col.Model.ExternalPath, ColumnName = col.Model.ColumnName });

        // Dirty
        DocumentContainer?.OperationDataChanged();

        // Mark needs refresh
        _previewRefreshNeeded = _automaticPreview && _showChanges;
    }

    #endregion

    #region Tasks

    private void StopFetchSingleAction()
    {
        TaskFetchSingleAction = null;
    }

    /// <summary>
    /// Any running test fetch is cancelled before the checks, so a start that returns early still
    /// stops the previous request. Old outputs and previously loaded response paths are cleared
    /// before the new request.
    /// </summary>
    private void StartFetchSingleAction()
    {
        // Required objects
        var previewData = PreviewData;

        // Cancel operation
        TaskFetchSingleAction = null;

        // Check needed values
        if (previewData == null)
        {
            return;
        }

        // Clear output values
        TestRequestURL = string.Empty;
        TestRequestBody = string.Empty;
        TestResponse = string.Empty;
        TestResponseBody = string.Empty;
        ColumnMapModel.ViewMapSource.Clear();

        // Build params
        var intActualRow = PreviewView.CellCurrent.Bounds.TopRow;
        
        // The parameters take a snapshot of the operation's request settings, with the headers
        // compiled. Later editor changes therefore do not affect the request already in flight.
        var actionParams = new FetchSingleActionParams
        {
            RequestVerb = Operation.RequestVerb,
            RequestUrlTemplate = Operation.RequestUrlTemplate,
            RequestHeaders = Operation.RequestHeaders.Compile(),
            RequestPayloadTemplate = Operation.RequestPayloadTemplate,
            ExchangeDialect = Operation.ExchangeDialect,
            QueryValues = PreviewData.GetRowData(intActualRow)
        };


        // Start action
        TaskFetchSingleAction = Messenger.Start<FetchSingleActionAction, FetchSingleActionParams, FetchSingleActionResult>(actionParams, AsyncFetchSingleActionComplete);
        // The status message is set after the tracker is stored, so the UI shows it together with
        // FetchRunning turning true.
        FetchMessage = "Fetching test record...";
    }

    private void AsyncFetchSingleActionComplete(ITracker<FetchSingleActionResult> tracker)
    {
        // Back to sync thread to update state
        Application.Current.Dispatcher.BeginInvoke(SyncFetchSingleActionComplete, tracker);
    }

    /// <summary>
    /// A completion whose tracker is no longer stored belongs to a cancelled or replaced request
    /// and is ignored. Its result never overwrites newer output.
    /// </summary>
    private void SyncFetchSingleActionComplete(ITracker<FetchSingleActionResult> tracker)
    {
        if (_taskFetchSingleAction != tracker)
        {
            return;
        }

        // Clear completed tracker
        TaskFetchSingleAction = null;

        // Any exception while reading the result or filling the outputs leaves a "Fetch error."
        // status. The command refresh and memory cleanup below still run.
        try
        {
            // Data
            var result = tracker.Result;
            int intIncrement = 0;

            TestRequestURL = result.RequestUrl;
            TestRequestBody = result.RequestPayload;
            // A missing response code shows as empty text instead of a number.
            TestResponse = result.ResponseCode.HasValue == false ? string.Empty : result.ResponseCode.ToString();
            TestResponseBody = result.ResponsePayload;

            // Update paths
            if (result.ResponsePaths != null)
            {
                ColumnMapModel.ViewMapSource.Load(from item in result.ResponsePaths
                            select new ExternalItem(item));

                intIncrement = 1;
            }

            FetchMessage = "Fetched test record.";
            FetchCountTotal += intIncrement;
        }
        catch (Exception)
        {
            FetchMessage = "Fetch error.";
        }
        
        // Force command state refresh
        CommandManager.InvalidateRequerySuggested();

        // Start a memory cleanup since we're done with a large temp allocation
        AppEnvironment.StartMemoryCleanup();
    }

    private void StopFetchPreviewAction()
    {
        TaskFetchPreviewAction = null;
    }

    /// <summary>
    /// The preview tracker is cleared before the checks, so any earlier preview is cancelled even
    /// when this call starts nothing. A preview needs preview data, merged columns, a runnable
    /// operation and an overlay effect on the host.
    /// </summary>
    private void StartFetchPreviewAction()
    {
        // Required objects
        var previewData = PreviewData;
        var mergeTarget = DocumentContainer.MergeColumnsMerged;

        // Cancel operation
        TaskFetchPreviewAction = null;

        // Check needed values
        if (previewData == null)
        {
            return;
        }
        if (mergeTarget == null)
        {
            return;
        }

        // Require operation to have buildable condition
        if (!Operation_CanExecute(null))
        {
            return;
        }

        // Should show preview?
        if ((Parent as OperationHostModel)?.FillHighlight is not CellOverlayHighlightEffect)
        {
            return;
        }

        // The visible row range bounds the preview request; a view with no visible rows reports
        // null and falls back to row 0.
        var intTopRow = PreviewView.TopVisibleRow ?? 0;
        // The cell block sent below covers rows intTopRow to intBottomRow. Its columns are limited
        // to those from BuildUsedColumnIDList, which keeps the request payload small.
        var intBottomRow = PreviewView.BottomVisibleRow ?? 0;

        // Build params
        var actionParams = new FetchPreviewActionParams
        {
            RequestVerb = Operation.RequestVerb,
            RequestUrlTemplate = Operation.RequestUrlTemplate,
            RequestHeaders = Operation.RequestHeaders.Compile(),
            RequestPayloadTemplate = Operation.RequestPayloadTemplate,
            ExchangeDialect = Operation.ExchangeDialect,
            SkipFilled = Operation.SkipFilled,
            TopRow = intTopRow,
            PreviewCells = ObjectFactory.MakeFocusedCellBlock(previewData, mergeTarget, intTopRow, intBottomRow, BuildUsedColumnIDList()),
            ResultMap = Operation.ResultMap.Compile()
        };

        // Start action
        TaskFetchPreviewAction = Messenger.Start<FetchPreviewActionAction, FetchPreviewActionParams, FetchPreviewActionResult>(actionParams, AsyncFetchPreviewActionComplete);
        // The status is set once the tracker is stored. SyncFetchPreviewActionComplete replaces it
        // on success or failure.
        FetchMessage = "Fetching preview...";
    }

    private void AsyncFetchPreviewActionComplete(ITracker<FetchPreviewActionResult> tracker)
    {
        // Back to sync thread to update state
        Application.Current.Dispatcher.BeginInvoke(SyncFetchPreviewActionComplete, tracker);
    }

    /// <summary>
    /// Same stale-tracker guard as the test fetch, so a cancelled preview never replaces the
    /// overlay of a newer one.
    /// </summary>
    private void SyncFetchPreviewActionComplete(ITracker<FetchPreviewActionResult> tracker)
    {
        if (_taskFetchPreviewAction != tracker)
        {
            return;
        }

        // Clear completed tracker
        TaskFetchPreviewAction = null;

        try
        {
            // Data
            var result = tracker.Result;
            // The overlay is fetched again at completion, because the host's effect may have
            // changed while the request ran. Without an overlay the result is discarded and no
            // rows are counted.
            var parent = Parent as OperationHostModel;
            var highlightEffect = parent?.FillHighlight as CellOverlayHighlightEffect;
            var intProcessedRows = 0;

            // Do we want to preview?
            if (highlightEffect != null)
            {
                // Output preview mapping
                highlightEffect.DataSource = DocumentContainer.PreviewData;
                highlightEffect.PresentationColumns = DocumentContainer.MergeColumnsPresent;
                highlightEffect.Overlay = result.PreviewCells;
                _topPreviewRow = result.TopRow;
                // The bottom row is inclusive. A result with TopRow 40 and 25 rows gives 64, and
                // PreviewRows shows "41-65".
                _bottomPreviewRow = result.TopRow + result.PreviewCells.Rows.Count - 1;

                parent.SubPanelChanged();

                // Continue
                intProcessedRows = result.PreviewCells.Rows.Count;
            }

            FetchMessage = "Fetched preview.";
            // Every returned preview row adds to the fetched count, so 25 preview rows add 25 ×
            // CostPerRow to FetchBalance.
            FetchCountTotal += intProcessedRows;
        }
        catch (Exception)
        {
            FetchMessage = "Fetch error.";

            // On failure the row range is dropped, so PreviewRows shows a dash and Clear is
            // disabled. The overlay itself is left as it was.
            _topPreviewRow = null;
            _bottomPreviewRow = null;
        }

        // Update
        RaisePropertyChanged(nameof(PreviewRows));

        // Force command state refresh
        CommandManager.InvalidateRequerySuggested();

        // Start a memory cleanup since we're done with a large temp allocation
        AppEnvironment.StartMemoryCleanup();
    }

    /// <summary>
    /// Collects the column IDs a preview needs. These are the source columns whose names appear as
    /// placeholders in the URL or body text, plus every merge column whose OutputAction is not
    /// Source. UpdateMerged sets OutputAction to PlusOverlay or PlusNew for mapped columns. The
    /// HashSet drops an ID that appears in both groups.
    /// </summary>
    private HashSet<uint> BuildUsedColumnIDList()
    {
        var hsetResult = new HashSet<uint>();
        var sourceData = PreviewData;
        var mergeData = DocumentContainer.MergeColumnsMerged;

        // Append identified source columns
        if (sourceData != null)
        {
            // The source map is built from the current editor text, not the operation's templates.
            // Entries whose value is null are skipped.
            var mapColumns = ObjectFactory.GenerateSourceMap(sourceData.Columns, _textDocumentURL.Text, _textDocumentBody.Text);
            hsetResult.UnionWith(from kvp in mapColumns
                                 where kvp.Value != null
                                 select kvp.Value.ID);
        }

        if (mergeData != null)
        {
            hsetResult.UnionWith(from col in mergeData.OfType<MergeColumn>()
                                 where col.OutputAction != MergeColumn.MergeType.Source
                                 select col.ID);
        }

        return hsetResult;
    }

    #endregion
    
    #region Interface methods

    /// <summary>
    /// New source data makes the current overlay stale, so the overlay is cleared and a refetch is
    /// flagged when automatic preview and show changes are on. Both column lists are then relinked
    /// to the new preview columns, or to null when there is no preview data.
    /// </summary>
    public override void SourceDataChanged()
    {
        // A preview of other data is stale
        ActionPreviewClear(null);
        _previewRefreshNeeded = _automaticPreview && _showChanges;

        // Link data
        var columns = PreviewData?.Columns;
        _sourceColumnView.SourceColumns = columns;
        _columnMapModel.SourceColumns = columns;
    }

    /// <summary>
    /// Merge changes only relink the column lists. The overlay is kept and no refetch is flagged.
    /// </summary>
    public override void MergeDataChanged()
    {
        // Link data
        var columns = PreviewData?.Columns;
        _sourceColumnView.SourceColumns = columns;
        _columnMapModel.SourceColumns = columns;
    }

    /// <summary>
    /// Only the overlay's presentation columns are refreshed. The cells already fetched are kept.
    /// </summary>
    public override void PresentDataChanged()
    {
        // Preview Effect
        if (Parent.FillHighlight is CellOverlayHighlightEffect effect)
        {
            effect.PresentationColumns = DocumentContainer.MergeColumnsPresent;
        }
    }

    /// <summary>
    /// For each mapping item, a merge column is first looked up by the mapped column's ID and then
    /// by name; either match is marked PlusOverlay. When neither matches and a name is set, a new
    /// column is added and marked PlusNew. For example, mapping to "Country" when no such column
    /// exists adds it as PlusNew. An item with no match and an empty name changes nothing.
    /// </summary>
    public override void UpdateMerged(MergeColumnCollection mergeColumnPresentation)
    {
        foreach (var itemColDef in _columnMapModel.ViewMapSelected)
        {
            // Locate using column id first
            MergeColumn? colMerge = null;
            MergeColumn.MergeType mtype = MergeColumn.MergeType.Source;

            if (itemColDef.Model?.MapColumn != null)
            {
                colMerge = mergeColumnPresentation.FindID(itemColDef.Model.MapColumn.ID);
                // mtype stays Source when the ID lookup finds nothing, so the name lookup below
                // decides.
                mtype = colMerge == null ? mtype : MergeColumn.MergeType.PlusOverlay;
            }

            // Locate using column name second
            if (colMerge == null)
            {
                colMerge = mergeColumnPresentation.FindByName(itemColDef.Model?.ColumnName);
                mtype = colMerge == null ? mtype : MergeColumn.MergeType.PlusOverlay;
            }

            // Add a new column otherwise
            if (colMerge == null && !string.IsNullOrEmpty(itemColDef.Model?.ColumnName))
            {
                // The null check after Add keeps mtype at Source if no column comes back.
                colMerge = mergeColumnPresentation.Add(itemColDef.Model?.ColumnName, null);
                mtype = colMerge == null ? mtype : MergeColumn.MergeType.PlusNew;
            }

            // Found cell to update
            if (colMerge != null)
            {
                colMerge.OutputAction = mtype;
            }
        }
    }

    public override ICellPresentEffect CreatePreviewEffect()
    {
        return new CellOverlayHighlightEffect();
    }

    /// <summary>
    /// Copies the two view toggles into the overlay effect and returns true. Any other effect type
    /// is left untouched and false is returned.
    /// </summary>
    public override bool UpdatePreviewEffect(ICellPresentEffect? cellPresentEffect)
    {
        if (cellPresentEffect is CellOverlayHighlightEffect overlayHighlight)
        {
            overlayHighlight.ShowChanges = _showChanges;
            overlayHighlight.HighlightChanges = _highlightChanges;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Debounces automatic previews. A change in the top visible row, in the mapping change count,
    /// or a pending refresh flag stamps _lastDataChange. Once no fetch is running and more than 500
    /// ms have passed since the last stamp, a preview starts. Scrolling every 200 ms keeps moving
    /// the stamp forward, so the fetch waits until scrolling stops. Always returns true.
    /// </summary>
    public override bool PeriodCallback()
    {
        // Do we have preview data?
        if (PreviewData != null)
        {
            // Check need to refresh
            var topPreviewVisualRow = PreviewView.TopVisibleRow;
            var intChangeCount = _columnMapModel.ViewMapSelected.ChangeCount;
            // Equals compares the nullable top row by value, so a view that goes from no visible
            // rows to row 0 also counts as a change.
            if (!Equals(topPreviewVisualRow, _lastRefreshTopRow) ||
                !Equals(intChangeCount, _lastRefreshColumnVersion) ||
                _previewRefreshNeeded)
            {
                _lastDataChange = DateTime.Now;
                _previewRefreshNeeded = false;
            }

            // The values are stored on every tick, so each change stamps the timer only once.
            _lastRefreshTopRow = topPreviewVisualRow;
            _lastRefreshColumnVersion = intChangeCount;

            // Not busy
            if (!FetchRunning)
            {
                // Time since change
                if (_lastDataChange.HasValue && DateTime.Now - _lastDataChange > TimeSpan.FromMilliseconds(500))
                {
                    // The stamp is cleared only when a preview actually starts. With automatic
                    // preview off, or both toggles off, it stays set, and turning a setting back
                    // on starts the preview on the next tick.
                    if (_automaticPreview)
                    {
                        if (_showChanges || _highlightChanges)
                        {
                            // Clear delay timer
                            _lastDataChange = null;

                            // Start preview
                            StartFetchPreviewAction();
                        }
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Writes the view settings that SettingsLoad reads back.
    /// </summary>
    public override void SaveSettings()
    {
        // Save viewmodel settings
        SettingsSave();
    }

    #endregion

    #region Support code

    /// <summary>
    /// Change callback for ShowChanges and AutomaticPreview. It uses the values already stored, so
    /// the flag reflects the new setting.
    /// </summary>
    private void ValueChanged_Refresh(string propertyName, object? oldValue)
    {
        // Mark needs refresh
        _previewRefreshNeeded = _automaticPreview && _showChanges;
    }

    #endregion

    #region Settings

    /// <summary>
    /// Field initializers have already run, so ShowChanges and HighlightChanges fall back to true
    /// when no value is stored. AutomaticPreview falls back to false here instead of its
    /// initializer value. Setting the editor text fires the TextChanged handlers, which return
    /// early while Operation is null.
    /// </summary>
    private void SettingsLoad()
    {
        // Load from serialized data
        _textDocumentURL.Text = ViewSettings.GetValue("URL", string.Empty);
        _textDocumentBody.Text = ViewSettings.GetValue("Body", string.Empty);
        _showChanges = ViewSettings.GetValue(nameof(ShowChanges), _showChanges);
        _highlightChanges = ViewSettings.GetValue(nameof(HighlightChanges), _highlightChanges);
        _automaticPreview = ViewSettings.GetValue(nameof(AutomaticPreview), false);
    }

    private void SettingsSave()
    {
        // The key names must match those in SettingsLoad, otherwise the values are stored but
        // never read back.
        ViewSettings["URL"] = _textDocumentURL.Text;
        ViewSettings["Body"] = _textDocumentBody.Text;
        ViewSettings[nameof(ShowChanges)] = _showChanges;
        ViewSettings[nameof(HighlightChanges)] = _highlightChanges;
        ViewSettings[nameof(AutomaticPreview)] = _automaticPreview;
    }

    #endregion
    
    #region Properties

    private readonly ColumnSourceCollection _sourceColumnView;

    private readonly TextDocument _textDocumentURL;
    private readonly TextDocument _textDocumentBody;

    private bool _showChanges = true;
    private bool _highlightChanges = true;
    private bool _automaticPreview = true;
    private readonly List<ListEntry<string>> _httpVerbs;
    private readonly List<ListEntry<Dialect>> _exchangeDialects;
    private readonly BoundItemCollectionSelect<RequestHeader, Core.MVVM.ViewModel.BoundTypes.ItemSelect<RequestHeader>> _headerItems;
    /// <summary>
    /// Replaced for each operation in OperationChanging and OperationChanged, and null while no
    /// operation is attached.
    /// </summary>
    private ObservableToBoundAdaptor<RequestHeader, Core.MVVM.ViewModel.BoundTypes.ItemSelect<RequestHeader>>? _headerItemsAdaptor;
    private readonly ViewControl.ColumnMapExternal.ColumnMapExternalControlModel _columnMapModel;
    private int _intURLPosition;
    private int _intURLSelStart;
    private int _intURLSelLength;
    private int _intBodyPosition;
    private int _intBodySelStart;
    private int _intBodySelLength;
    private string _fetchMessage = string.Empty;

    private string _testRequestURL = string.Empty;
    private string _testRequestBody = string.Empty;
    private string _testResponse = string.Empty;
    private string _testResponseBody = string.Empty;
    /// <summary>
    /// Only the stored tracker's completion is applied. The property setters cancel it whenever it
    /// is replaced or cleared.
    /// </summary>
    private ITracker? _taskFetchSingleAction;
    private ITracker? _taskFetchPreviewAction;

    /// <summary>
    /// Set by changes that need a refetch and consumed by PeriodCallback, which turns it into a
    /// delay stamp.
    /// </summary>
    private bool _previewRefreshNeeded;
    /// <summary>
    /// Top visible row and mapping change count seen on the last PeriodCallback tick, used to
    /// detect scrolling or mapping edits.
    /// </summary>
    private int? _lastRefreshTopRow;
    private int? _lastRefreshColumnVersion;
    /// <summary>
    /// Time of the last change waiting for an automatic preview; null when nothing is pending.
    /// </summary>
    private DateTime? _lastDataChange;
    /// <summary>
    /// Zero-based, inclusive row range of the current overlay; both are null when no preview is
    /// shown.
    /// </summary>
    private int? _topPreviewRow;
    private int? _bottomPreviewRow;

    /// <summary>
    /// Running count of rows fetched by test and preview requests, multiplied by CostPerRow in
    /// FetchBalance and reset by CommandCostReset.
    /// </summary>
    private int _fetchCountTotal;

    private RelayCommand? _cmdVariableInsertURL;
    private RelayCommand? _cmdVariableInsertBody;
    private RelayCommand? _relayCmdAddHeader;
    private RelayCommand? _relayCmdRemoveHeader;
    private RelayCommand? _relayCmdMoveHeaderUp;
    private RelayCommand? _relayCmdMoveHeaderDown;
    private RelayCommand? _relayCmdTestRequest;
    private RelayCommand? _relayCmdPreviewRequest;
    private RelayCommand? _relayCmdPreviewClear;
    private RelayCommand? _relayCmdCancelRequest;
    private RelayCommand? _relayCmdCostReset;
    #endregion
}
