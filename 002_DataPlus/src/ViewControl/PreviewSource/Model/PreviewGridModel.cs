/*
 * A text-grid source that maps a staged table and a merge column collection onto grid rows and
 * columns. The grid reports 0 columns unless both the table and the columns are set, and 0 rows
 * unless the table is set. Each present callback checks for null data and for an index out of
 * range before it reads anything, and otherwise leaves the presenter unchanged. Columns produced
 * by a merge are coloured from a highlight scheme taken from the application's visual service, or
 * from a default scheme.
 */
using WelmeLio.Core.Architecture;
using ZoneManager = WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;
using DataApp.Shared.Engine.Exchange.Stage;
using DataApp.Shared.WPFGUI.AppearanceManagement.Model;
using DataPlus.Engine.Exchange.Merge;
using DataPlus.WPFGUI.Services;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper;
using WelmeLio.Core.TextTable.Storage.Shared.Extensions;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataPlus.WPFGUI.ViewControl.PreviewSource.Model;

public class PreviewGridModel : TextGridModelSimple
{
	private readonly GridSchemeHighlight _gridSchemeHighlight;
	private StageTable _previewData;
	private MergeColumnCollection _mergeColumnPresentation;

	public PreviewGridModel()
	{
		// The cast with as gives null when the service is missing or is another implementation,
		// and CreateSchema then supplies the scheme.
		var visualService = ZoneManager.ZoneApplication.Current.Services.Locate<IAppVisualService>() as DataPlusAppVisualService;
		_gridSchemeHighlight = visualService?.SchemeHighlight ?? GridSchemeHighlight.CreateSchema();
	}

	public StageTable PreviewData
	{
		get => _previewData;
		set
		{
			// The setters only store the value and do not signal the grid. The owner has to
			// request a refresh after a change.
			if (!Equals(_previewData, value))
			{
				_previewData = value;
			}
		}
	}

	public MergeColumnCollection PresentationColumns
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


	public override int ColumnCount
	{
		get
		{

			// Both parts are needed: with columns set but no table, this is 0, not the column
			// count.
			if (_previewData == null)
				return 0;
			if (_mergeColumnPresentation == null)
				return 0;
			return _mergeColumnPresentation.Count;
		}
	}

	public override int RowCount
	{
		get
		{
			if (_previewData == null)
				return 0;
			return _previewData.Rows.Count;
		}
	}


	public override void PresentGridHeader(CellPresenterGridHeader presenter)
	{
	}

	public override void PresentColumnHeader(CellPresenterColumnHeader presenter)
    {
        if (_previewData == null)
            return;
        if (_mergeColumnPresentation == null)
            return;
        if (_mergeColumnPresentation.IsIndexInRange(presenter.Column))
        {
            var column = _mergeColumnPresentation[presenter.Column];
            presenter.ColumnID = column.ID;
            presenter.ColumnName = column.Name;
            // PlusNew and PlusOverlay columns get the muted highlight colour and an image name.
            // Any other output action leaves only the ID and name set on the header.
            switch (column.OutputAction)
            {
                case MergeColumn.MergeType.PlusNew:
                    presenter.BackgroundColor = _gridSchemeHighlight.HighlightColorMuted;
                    presenter.SortImage = "button-add-small";
                    break;

                case MergeColumn.MergeType.PlusOverlay:
                    presenter.BackgroundColor = _gridSchemeHighlight.HighlightColorMuted;
                    presenter.SortImage = "table-column-add-small";
                    break;

            }
        }
    }

	public override void PresentRowHeader(CellPresenterRowHeader presenter)
	{
		if (_previewData == null)
			return;
		// Measurement passes go to the base presenter. Normal passes set only the row ID, and only
		// for a row index inside the table.
		if (CellStateHelper.IsMeasurement(presenter.CellStatus))
		{
			base.PresentRowHeader(presenter);
		}
		else
		{
			if (_previewData.Rows.IsIndexInRange(presenter.Row))
			{
				var tableRow = _previewData.Rows[presenter.Row];
				presenter.RowID = tableRow.ID;
			}
		}
		
	}

    public override void PresentCell(CellPresenterCellSimple presenter)
    {
        if (_previewData == null)
            return;
        if (_mergeColumnPresentation == null)
            return;

        var pRow = presenter.Row;
        var pCol = presenter.Column;

        if (_mergeColumnPresentation.IsIndexInRange(pCol) && _previewData.Rows.IsIndexInRange(pRow))
        {
            var tableRow = _previewData.Rows[pRow];
            var tableColumn = _mergeColumnPresentation[pCol];
            presenter.ColumnID = tableColumn.ID;
            presenter.RowID = tableRow.ID;
            // The cell text is looked up in the row by its merge column, not by the column's
            // position.
            presenter.CellText = tableRow[tableColumn];
            // Every column whose output action is not Source gets the full highlight colour on its
            // cells, while its header uses the muted colour.
            if (tableColumn.OutputAction != MergeColumn.MergeType.Source)
            {
                presenter.BackgroundColor = _gridSchemeHighlight.HighlightColor;
            }
        }
    }

}
