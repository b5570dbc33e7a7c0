/*
 * Backs the document properties panel: source and output file names, delimiter settings and the
 * choice of output columns, all tied to the main model's exchange definition. Property changes on
 * the exchange are raised again here under the same name, so bindings on this model follow them.
 * RefreshColumns rebuilds the selected and available column lists from the merged columns and the
 * exchange's output columns. User edits to the selected list are written back through the main
 * model's SetOutputColumns, and a flag set during the rebuild stops these two paths from feeding
 * each other.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using DataPlus.Engine.Operation.Definition.Exchange;
using DataPlus.Engine.Operation.Definition.Shared;
using DataPlus.WPFGUI.ViewControl.ColumnSelectOutput;
using DataPlus.WPFGUI.ViewControl.TextFileInput;
using DataPlus.WPFGUI.ViewControl.TextFileOutput;
using DataPlus.WPFGUI.ViewModel.Main;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.Messages;

namespace DataPlus.WPFGUI.WindowView.Main.PanelSub;

/// <summary>
/// View model for the document properties panel.
/// </summary>
public class PanelDocumentPropertiesModel : BaseViewModel
{
    private readonly WindowMainModel _container;
    private readonly DefinitionExchange _exchange;
    private readonly TextFileSourceModel _sourceModel;
    private readonly TextFileOutputModel _outputModel;
    private readonly ColumnSelectOutputOutputModel _columnsModel;
    /// <summary>
    /// True while RefreshColumns fills the lists, so the collection handler ignores the changes the
    /// rebuild itself makes.
    /// </summary>
    private bool _updatingColumns;

    private RelayCommand? _relayCmdBrowseSource;
    private RelayCommand? _relayCmdBrowseOutput;

    public PanelDocumentPropertiesModel(WindowMainModel container)
    {
        var exchange = container.Exchange;
        _container = container;
        _exchange = exchange;
        _exchange.PropertyChanged += Exchange_PropertyChanged;

        _sourceModel = new TextFileSourceModel { Delimeters = exchange.DelimitersSourceSource };
        _outputModel = new TextFileOutputModel { Delimeters = exchange.DelimetersOutput };
        _columnsModel = new ColumnSelectOutputOutputModel(false);
        _columnsModel.ViewColumnsSelected.CollectionChanged += ViewColumnsSelected_CollectionChanged;

        // Fills the column lists once so the panel opens showing the current output columns.
        RefreshColumns();
    }

    protected override void DisposeObject()
    {
        // Both handlers are unhooked before the sub-models are disposed, so neither the exchange
        // nor the column list calls back into this object afterwards.
        _exchange.PropertyChanged -= Exchange_PropertyChanged;
        _columnsModel.ViewColumnsSelected.CollectionChanged -= ViewColumnsSelected_CollectionChanged;
        _sourceModel.Dispose();
        _outputModel.Dispose();
        base.DisposeObject();
    }

    public string FileNameSource => _exchange.FileNameSource;

    public string FileNameOutput
    {
        get => _exchange.FileNameOutput;
        set => _exchange.FileNameOutput = value;
    }

    public TextFileSourceModel SourceInput => _sourceModel;

    public TextFileOutputModel OutputSettings => _outputModel;

    public ColumnSelectOutputOutputModel OutputColumns => _columnsModel;

    public RelayCommand CommandBrowseSource => _relayCmdBrowseSource ?? (_relayCmdBrowseSource = new RelayCommand(ActionBrowseSource));
    public RelayCommand CommandBrowseOutput => _relayCmdBrowseOutput ?? (_relayCmdBrowseOutput = new RelayCommand(ActionBrowseOutput));

    private void ActionBrowseSource(object objParam)
    {
        var message = new MsgShowOpenFile()
        {
            Title = "Source File",
            Filter = "Delimited Files (*.csv;*.tsv;*.txt)|*.csv;*.tsv;*.txt|All Files (*.*)|*.*",
            InitialDirectory = Path.GetDirectoryName(_exchange.FileNameSource) ?? string.Empty,
            FileName = _exchange.FileNameSource
        };

        // A picked source is opened as the document through the main model; FileNameSource has no
        // setter here.
        if (ZoneApplication.Current.Mediator.SendOne(this, message) && message.Proceed)
            _container.Document_Open(message.FileName);
    }

    private void ActionBrowseOutput(object objParam)
    {
        var message = new MsgShowSaveFile()
        {
            Title = "Output File",
            Filter = "Delimited Files (*.csv;*.tsv;*.txt)|*.csv;*.tsv;*.txt|All Files (*.*)|*.*",
            InitialDirectory = Path.GetDirectoryName(string.IsNullOrEmpty(_exchange.FileNameOutput) ? _exchange.FileNameSource : _exchange.FileNameOutput) ?? string.Empty,
            FileName = Path.GetFileName(_exchange.FileNameOutput)
        };

        if (ZoneApplication.Current.Mediator.SendOne(this, message) && message.Proceed)
            FileNameOutput = message.FileName;
    }

    public void RefreshColumns()
    {
        var merged = _container.MergeColumnsMerged;
        var selected = _columnsModel.ViewColumnsSelected;
        var available = _columnsModel.ViewColumnsSource;
        // Highlighted items in both lists are recorded by column ID before the lists are cleared.
        var selectedIDs = selected.GetSelectedItems().Select(column => column.ID).ToHashSet();
        var availableIDs = available.GetSelectedItems().Select(column => column.ID).ToHashSet();

        _updatingColumns = true;
        try
        {
            // Events are held during the rebuild and released together; the finally block releases
            // them and lowers the flag even if filling throws.
            selected.HoldEvents();
            available.HoldEvents();
            selected.Clear();
            available.Clear();

            foreach (var columnRef in _exchange.ColumnsOutput)
            {
                // Output columns are matched by name against the merged set. With outputs A, B, A,
                // Z and merged A, B, C, the selected list gets A and B once each, Z is skipped,
                // and C goes to the available list.
                var column = merged.FindByName(columnRef.Name);
                if (column != null && selected[column] == null)
                    selected.Add(column);
            }

            // Every merged column not already selected is offered, so each merged column lands in
            // exactly one of the two lists.
            foreach (var column in merged.Where(column => selected[column] == null))
                available.Add(column);
        }
        finally
        {
            selected.ReleaseEvents();
            available.ReleaseEvents();
            _updatingColumns = false;
        }

        // Put the selection back after the lists' reset
        selected.SetSelectedItems(column => selectedIDs.Contains(column.ID));
        available.SetSelectedItems(column => availableIDs.Contains(column.ID));
    }

    private void ViewColumnsSelected_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (_updatingColumns)
            return;

        // The user's choice becomes the output columns
        _container.SetOutputColumns(_columnsModel.ViewColumnsSelected.Select(item => new ColumnRef(item.Column)).ToList());
    }

    private void Exchange_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Re-raises under the same name, so exchange values mirrored here, such as FileNameOutput,
        // refresh in the view.
        RaisePropertyChanged(e.PropertyName);
    }
}
