using DataPlus.Engine.Exchange.Merge;
using WelmeLio.Core.TextTable.Storage.Shared.Extensions;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;
using DataApp.Shared.Engine.Exchange.Stage;
using DataApp.Shared.WPFGUI.AppearanceManagement.Model;
using DataPlus.WPFGUI.Services;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;

namespace DataPlus.WPFGUI.WindowView.Main.Panel.Effects;

/// <summary>
/// Provides a comparison between the Present Cell Data and the Overlay Data and can generate highlights to show data that as changed.
/// </summary>
public class CellOverlayHighlightEffect : ICellPresentEffect
{
    private StageTable? _viewSource;

    private MergeColumnCollection? _mergeColumnPresentation;

    private StageTable? _cellsOverlay;

    private readonly GridSchemeHighlight _gridSchemeHighlight;

    private bool _showChanges = true;

    private bool _highlightChanges = true;

    public CellOverlayHighlightEffect()
    {
        var visualService = ZoneApplication.Current.Services.Locate<IAppVisualService>() as DataPlusAppVisualService;
        // Falls back to a fresh default scheme when the located service is null or is not a
        // DataPlusAppVisualService.
        _gridSchemeHighlight = visualService?.SchemeHighlight ?? GridSchemeHighlight.CreateSchema();
    }

    public StageTable? DataSource
    {
        get => _viewSource;
        set
        {
            if (!Equals(_viewSource, value))
            {
                _viewSource = value;
            }
        }
    }

    public MergeColumnCollection? PresentationColumns
    {
        get => _mergeColumnPresentation;
        set
        {
            if (!Equals(_mergeColumnPresentation, value))
            {
                _mergeColumnPresentation = value;
            }
        }
    }
    
    public StageTable? Overlay
    {
        get => _cellsOverlay;
        set => _cellsOverlay = value;
    }

    public bool ShowChanges
    {
        get => _showChanges;
        set => _showChanges = value;
    }

    public bool HighlightChanges
    {
        get => _highlightChanges;
        set => _highlightChanges = value;
    }

    /// <summary>
    /// Only simple cell presenters are affected. The cell is left untouched unless all three
    /// sources are set and the cell lies within both the presentation columns and the source rows.
    /// </summary>
    public void Apply(ICellPresenter cellPresenter)
    {
        // Instance data available?
        if (cellPresenter is not CellPresenterCellSimple cellPresenterSimple)
        {
            return;
        }

        if (_mergeColumnPresentation == null)
        {
            return;
        }

        if (_viewSource == null)
        {
            return;
        }

        if (_cellsOverlay == null)
        {
            return;
        }

        // Need to be inside the columns dimensions
        if (!_mergeColumnPresentation.IsIndexInRange(cellPresenterSimple.Column))
        {
            return;
        }

        if (!_viewSource.Rows.IsIndexInRange(cellPresenterSimple.Row))
        {
            return;
        }

        // Grab the column and row from the presentation and find their match in the overlay
        var presentColumn = _mergeColumnPresentation[cellPresenter.Column];
        var presentRow = _viewSource.Rows[cellPresenter.Row];
        // Matching by ID means the overlay's column and row order need not follow the view's.
        var overlayColumn = _cellsOverlay.Columns.FindID(presentColumn.ID);
        var overlayRow = _cellsOverlay.Rows.FindID(presentRow.ID);

        // A cell with no counterpart in the overlay keeps its own text and colour.
        if (overlayColumn == null || overlayRow == null)
        {
            return; 
        }

        // Get the current value vs the updated value and apply highlights as needed.
        var overlayValue = overlayRow[overlayColumn];

        // The comparison is ordinal, and null and empty count as different values.
        if (!string.Equals(overlayValue, cellPresenterSimple.CellText))
        {
            // With ShowChanges off, a changed cell keeps its source text but can still be
            // highlighted.
            if (_showChanges)
            {
                // Update the text inside the cell UI
                cellPresenterSimple.CellText = overlayValue;
            }

            if (_highlightChanges)
            {
                // Flag the cell to have a highlight color behind it to show this has changed
                cellPresenterSimple.BackgroundColor = _gridSchemeHighlight.HighlightColorChange;
            }
        }
    }
}
