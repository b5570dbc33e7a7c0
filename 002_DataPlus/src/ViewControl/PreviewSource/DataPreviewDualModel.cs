/*
 * A view model that shows a staged table in a preview grid by keeping a PreviewGridModel and
 * passing data, column, sizing and font calls through to it. PreviewData and PresentationColumns
 * are stored only in that grid model, so this class keeps no copy and reads RowCount and
 * ColumnCount from it on demand. Selection, grid font and status text are held here as ordinary
 * notifying properties. After editing the table or columns in place, callers use
 * PresentDataChanged so the grid redraws and re-measures its columns.
 */
using WelmeLio.Core.Architecture;
using WelmeLio.Core.MVVM.Attribute;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.WPFGUI.FontManagment.Model;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Shared;
using DataApp.Shared.Engine.Exchange.Stage;
using DataPlus.Engine.Actions.Interface;
using DataPlus.Engine.Exchange.Merge;
using DataPlus.WPFGUI.ViewControl.PreviewSource.Model;
using System.Windows.Input;

namespace DataPlus.WPFGUI.ViewControl.PreviewSource;

public class DataPreviewDualModel : BaseViewModel,IPresenter 
{
	private readonly PreviewGridModel _sourceGridModel = new();

	private bool _highlightOpenDocument;

	private CellSelection _cellLocation = new();
	private FontInfo _gridMainFontInfo = new();
	private RelayCommand _cmdDocumentOpen;

	private string _statusMessageSource = string.Empty;

	public DataPreviewDualModel()
	{
	}

	protected override void DisposeObject()
	{
		// Clearing through the property takes the table out of the grid model and raises a
		// RowCount change before the base disposal runs.
		PreviewData = null;
		base.DisposeObject();
	}

	public StageTable PreviewData
	{
		get => _sourceGridModel.PreviewData;
		set
		{
			// Assigning the value already held raises nothing. RowCount has no field of its own
			// and reads from the grid model, so only this setter can tell the view that it
			// changed.
			if (!Equals(_sourceGridModel.PreviewData, value))
			{
				_sourceGridModel.PreviewData = value;
				RaisePropertyChanged(nameof(RowCount));
			}
		}
	}

	public MergeColumnCollection PresentationColumns
	{
		get => _sourceGridModel.PresentationColumns;
		set
		{
			// A change here raises only ColumnCount, which counts the new collection or is null
			// when it is cleared.
			if (!Equals(_sourceGridModel.PresentationColumns, value))
			{
				_sourceGridModel.PresentationColumns = value;
				RaisePropertyChanged(nameof(ColumnCount));
			}
		}
	}

	public PreviewGridModel SourceGridModel => _sourceGridModel;

	public PresentEffectCollection GridHeaderEffects => _sourceGridModel.GridHeaderEffects;
	public PresentEffectCollection ColumnHeaderEffects => _sourceGridModel.ColumnHeaderEffects;
	public PresentEffectCollection RowHeaderEffects => _sourceGridModel.RowHeaderEffects;
	public PresentEffectCollection CellEffects => _sourceGridModel.CellEffects;

	public CellSelection CellCurrent
	{
		get => _cellLocation;
		set => SetAndNotify(ref _cellLocation, value);
	}

	/// <summary>
	/// Both values are computed from the grid model on each read and have no change notification,
	/// so a binding will not follow scrolling.
	/// </summary>
	public int? TopVisibleRow => _sourceGridModel.GetTopRowVisible();
	public int? BottomVisibleRow => _sourceGridModel.GetBottomRowVisible();

	public FontInfo GridFontInfo
	{
		get => _gridMainFontInfo;
		set => SetAndNotify(ref _gridMainFontInfo, value);
	}

	[DependsUpon(nameof(StatusMessageSource))]
	public InvertableBool HaveStatusMessageSource => !string.IsNullOrEmpty(_statusMessageSource);

	public string StatusMessageSource
	{
		get => _statusMessageSource;
		set
		{
			// Null is stored as empty text, so the getter never returns null. Assigning null over
			// an empty message counts as no change, and nothing is raised.
			value = value ?? string.Empty;
			if (SetAndNotify(ref _statusMessageSource, value))
				RaisePropertyChanged(nameof(HaveStatusMessageSource));
		}
	}

	public bool HighlightOpenDocument
	{
		get => _highlightOpenDocument;
		set
		{
			SetAndNotify(ref _highlightOpenDocument, value);
		}
	}

	public StageTable SourceTable => _sourceGridModel.PreviewData;


	/// <summary>
	/// These are null when the grid model holds no columns or no table. The grid model's own
	/// ColumnCount instead gives 0, and it also gives 0 whenever the table is missing, so the two
	/// counts can differ. For example, with 5 columns set and no table, this returns 5 and the grid
	/// reports 0.
	/// </summary>
	public int? ColumnCount => _sourceGridModel.PresentationColumns?.Count;
	public int? RowCount => _sourceGridModel.PreviewData?.Rows.Count;

	/// <summary>
	/// The grid is refreshed first, and then every column is auto-sized (true), so the widths
	/// follow the new contents.
	/// </summary>
	public void PresentDataChanged()
	{
		_sourceGridModel.NotifyRefresh();
		_sourceGridModel.AutoSizeColumns(true);
	}

	public bool SetRowHeightMode(LineSizeMode lineSizeMode)
	{
		return _sourceGridModel.SetRowHeightMode(lineSizeMode);
	}

	public LineSizeMode GetRowHeightMode()
	{
		return _sourceGridModel.GetRowHeightMode();
	}
	/// <summary>
	/// This returns a fixed value whatever size was set through SetFontSizePoints or SetFontSize.
	/// </summary>
	public double GetBaseFontSizePoints()
	{
		return 11;
	}

	public bool SetFontSizePoints(double newFontSize)
	{
		return _sourceGridModel.SetFontSizePoints(newFontSize);
	}
	public double GetFontSizePoints()
	{
		return _sourceGridModel.GetFontSizePoints();
	}
	public bool SetFontSize(double newFontSize)
	{
		return _sourceGridModel.SetFontSize(newFontSize);
	}
	public double GetFontSize()
	{
		return _sourceGridModel.GetFontSize();
	}
	public void AutoSizeColumns(bool allColumns)
	{
		_sourceGridModel.AutoSizeColumns(allColumns);
	}
	public void AutoSizeRows()
	{
		_sourceGridModel.AutoSizeRows();
	}
	public void RedrawAll()
	{
		_sourceGridModel.InvalidateAll();
	}





    #region ContextMenuCommands

    /// <summary>
    /// The command is created on the first read and then cached, so every binding gets the same
    /// instance.
    /// </summary>
    public ICommand CommandDocumentOpen => _cmdDocumentOpen ?? (_cmdDocumentOpen = new RelayCommand(ActionDocumentOpen, CanDocumentOpen));

    private void ActionDocumentOpen(object objParams)
    {
    }
    private bool CanDocumentOpen(object objParams)
    {
        return false;
    }
    #endregion ContextMenuCommands
}
