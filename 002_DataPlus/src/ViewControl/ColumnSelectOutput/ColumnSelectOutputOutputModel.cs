/*
 * Holds two bindable lists of merge columns, one of columns still available and one of columns
 * chosen for output, both filled from the MergeColumnCollection given in SourceColumns. Assigning
 * SourceColumns does not fill them. UpdateSource must be called to rebuild with every column
 * selected, or RefreshSource to rebuild while keeping each known column on its side and near its
 * old position. The add, remove and move commands shift items between or within the two lists, and
 * each batch of changes is bracketed by HoldEvents and ReleaseEvents on both lists so bound views
 * see one update. The sync command is supplied from outside.
 */
#nullable disable
#region

using System;
using System.Collections.Generic;
using System.Linq;
using DataPlus.Engine.Exchange.Merge;
using DataPlus.WPFGUI.ViewControl.ColumnSelectOutput.Model;
using WelmeLio.Core.Common;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.TextTable.Storage.Shared.Extensions;

#endregion

namespace DataPlus.WPFGUI.ViewControl.ColumnSelectOutput;

/// <summary>
/// View model for choosing and ordering the output columns of a merge.
/// </summary>
public class ColumnSelectOutputOutputModel : NotificationObject
{
    #region Private Member Vars

    /// <summary>
    /// Columns not chosen for output; the add commands take items from here and the remove commands
    /// return them here.
    /// </summary>
    private readonly ColumnItemCollection _viewColumnSource;

    /// <summary>
    /// Columns chosen for output; the move commands change the order within this list.
    /// </summary>
    private readonly ColumnItemCollection _viewColumnSelected;

    /// <summary>
    /// UpdateSource and RefreshSource do nothing while this is null.
    /// </summary>
    private MergeColumnCollection _columnsSource;

    private readonly bool _selectionOrdered;

    private string _sourceTitle = "Source Columns";

    private string _selectedTitle = "Selected Columns";

    /// <summary>
    /// Assigned from outside through CommandSyncColumns rather than created here; whether it is set
    /// decides CanSyncColumns.
    /// </summary>
    private RelayCommand _relayCmdSyncColumns;

    private RelayCommand _relayCmdAddAll;

    private RelayCommand _relayCmdAddColumn;

    private RelayCommand _relayCmdRemoveColumn;

    private RelayCommand _relayCmdRemoveAll;

    private RelayCommand _relayCmdMoveUp;

    private RelayCommand _relayCmdMoveDown;

    #endregion // END Private Member Vars

    #region Constructor

    /// <summary>
    /// Default Constructor
    /// </summary>
    /// <param name="selectionOrdered"></param>
    public ColumnSelectOutputOutputModel(bool selectionOrdered)
    {
        _selectionOrdered = selectionOrdered;
        // The source list is always built with true, while the selected list takes the caller's
        // flag, so only the selected side varies.
        _viewColumnSource = new ColumnItemCollection(true);
        _viewColumnSelected = new ColumnItemCollection(selectionOrdered);
    }

    #endregion // END Constructor

    #region Public Properties

    /// <summary>
    /// Gets or Sets the MergeColumnCollection the desires merging
    /// </summary>
    public MergeColumnCollection SourceColumns
    {
        get => _columnsSource;
        set
        {
            // An equal value is ignored, and even a new value raises no change notification and
            // does not rebuild the view lists.
            if (Equals(_columnsSource, value))
            {
                return;
            }

            _columnsSource = value;
        }
    }

    public string SourceTitle
    {
        get => _sourceTitle;
        set => SetAndNotify(ref _sourceTitle, value);
    }

    public string SelectedTitle
    {
        get => _selectedTitle;
        set => SetAndNotify(ref _selectedTitle, value);
    }

    public bool SelectionOrdered => _selectionOrdered;

    /// <summary>
    /// The negation of SelectionOrdered, for bindings that need the opposite flag.
    /// </summary>
    public bool ShowOrder => !_selectionOrdered;

    #endregion // END Public Properties

    #region DataHandling

    /// <summary>
    /// True once a sync command has been assigned; the CommandSyncColumns setter raises the change
    /// for this property.
    /// </summary>
    public bool CanSyncColumns => _relayCmdSyncColumns != null;

    /// <summary>
    /// Rebuilds both lists from scratch: every MergeColumn goes to the selected side in collection
    /// order and the source side ends empty, so any earlier choice is lost.
    /// </summary>
    public void UpdateSource()
    {
        if (_columnsSource == null)
        {
            return;
        }

        //Regenerate the Collections,
        try
        {
            // Events are held before clearing so the clear and refill reach bindings as one
            // change; finally releases them even if an add throws.
            _viewColumnSelected.HoldEvents();
            _viewColumnSource.HoldEvents();
            _viewColumnSelected.Clear();
            _viewColumnSource.Clear();

            //Add in the Selected
            foreach (var col in _columnsSource.OfType<MergeColumn>())
            {
                // OfType skips null entries and anything that is not a MergeColumn.
                _viewColumnSelected.Add(col);
            }
        }
        finally
        {
            _viewColumnSelected.ReleaseEvents();
            _viewColumnSource.ReleaseEvents();
        }
    }

    /// <summary>
    /// Rebuilds both lists while keeping the user's earlier split: previously selected columns
    /// return to the selected side near their old index, columns previously on the source side stay
    /// there, and columns found in neither list join the selected side.
    /// </summary>
    public void RefreshSource()
    {
        if (_columnsSource == null)
        {
            return;
        }

        try
        {
            // The old state is captured before the lists are cleared; IDs in the selected list
            // must be unique, because ToDictionary throws on a repeated key.
            var sourceColumnIDs = new HashSet<uint>(_viewColumnSource.Select(item => item.Column.ID));
            var selectedColumnIndexes = _viewColumnSelected.Select((col, index) => new
            {
                col,
                index
            }).ToDictionary(item => item.col.Column.ID, item => item.index);
            _viewColumnSelected.HoldEvents();
            _viewColumnSource.HoldEvents();
            _viewColumnSelected.Clear();
            _viewColumnSource.Clear();
            //Add in the Selected
            foreach (var col in _columnsSource.OfType<MergeColumn>())
            {
                if (selectedColumnIndexes.ContainsKey(col.ID))
                {
                    //Try to reposition or add
                    if (!selectedColumnIndexes.TryGetValue(col.ID, out var i))
                    {
                        i = _viewColumnSelected.Count;
                    }

                    // Clamped because earlier slots may not be filled yet. Example: old order A0,
                    // B1, C2 with B gone and new order A, C gives A at 0, then C's old index 2
                    // clamped to count 1, so A, C. Arriving as C, A, B, the inserts land at 0, 0
                    // and 1 and rebuild A, B, C.
                    i = Math.Min(i, _viewColumnSelected.Count);
                    _viewColumnSelected.Insert(i, col);
                }
                else if (!sourceColumnIDs.Contains(col.ID))
                {
                    // A column in neither old list is new to the collection, so it is appended to
                    // the selected side.
                    _viewColumnSelected.Add(col);
                }
                else
                {
                    _viewColumnSource.Add(col);
                }
            }
        }
        finally
        {
            _viewColumnSelected.ReleaseEvents();
            _viewColumnSource.ReleaseEvents();
        }
    }

    public ColumnItemCollection ViewColumnsSource => _viewColumnSource;

    public ColumnItemCollection ViewColumnsSelected => _viewColumnSelected;

    public RelayCommand CommandSyncColumns
    {
        get => _relayCmdSyncColumns;
        set
        {
            // There is no equality check, so each assignment raises a change for CanSyncColumns
            // and bound controls re-query it.
            _relayCmdSyncColumns = value;
            RaisePropertyChanged(nameof(CanSyncColumns));
        }
    }

    #endregion // END DataHandling

    #region Action Commands

    #region Command Add All

    /// <summary>
    /// Created on first read and reused after that.
    /// </summary>
    public RelayCommand CommandAddAll =>
        _relayCmdAddAll ??= new RelayCommand(ActionAddAll, ActionCanAddAll);

    private void ActionAddAll(object objParams)
    {
        // ToList takes a snapshot so the loop can remove from _viewColumnSource without
        // enumerating the collection it is changing.
        var eList = _viewColumnSource.GetAllItems().ToList();
        //Hold the View Column Events
        _viewColumnSelected.HoldEvents();
        _viewColumnSource.HoldEvents();
        //Iterate over the list, adding and removing while selecting
        foreach (var mergeColumn in eList)
        {
            _viewColumnSelected.Add(mergeColumn);
            _viewColumnSource.Remove(mergeColumn);
            // The moved item is marked selected in its new list, so CommandRemoveColumn, which
            // acts on selected items, could send it straight back.
            _viewColumnSelected[mergeColumn].IsSelected = true;
        }

        _viewColumnSelected.ReleaseEvents();
        _viewColumnSource.ReleaseEvents();
    }

    /// <summary>
    /// Enabled while any column remains available, whether or not it is highlighted.
    /// </summary>
    private bool ActionCanAddAll(object objParam) => _viewColumnSource.Count > 0;

    #endregion Command Add All

    #region Command Add Item

    public RelayCommand CommandAddColumn =>
        _relayCmdAddColumn ??= new RelayCommand(ActionAddColumn, ActionCanAddColumn);

    private void ActionAddColumn(object objParams)
    {
        // Only the items highlighted in the source list move.
        var eList = _viewColumnSource.GetSelectedItems().ToList();
        //Hold the View Column Events
        _viewColumnSelected.HoldEvents();
        _viewColumnSource.HoldEvents();
        //Iterate over the list, adding and removing while selecting
        foreach (var mergeColumn in eList)
        {
            _viewColumnSelected.Add(mergeColumn);
            _viewColumnSource.Remove(mergeColumn);
            _viewColumnSelected[mergeColumn].IsSelected = true;
        }

        _viewColumnSelected.ReleaseEvents();
        _viewColumnSource.ReleaseEvents();
    }

    private bool ActionCanAddColumn(object objParam) => _viewColumnSource.SelectedCount > 0;

    #endregion Command Add Item

    #region Command Remove Item

    public RelayCommand CommandRemoveColumn =>
        _relayCmdRemoveColumn ??= new RelayCommand(ActionRemoveColumn, ActionCanRemoveColumn);

    private void ActionRemoveColumn(object objParams)
    {
        // Mirror of the add command: highlighted output columns go back to the source list and
        // stay highlighted there.
        var eList = _viewColumnSelected.GetSelectedItems().ToList();
        //Hold the View Column Events
        _viewColumnSelected.HoldEvents();
        _viewColumnSource.HoldEvents();
        //Iterate over the list, adding and removing while selecting
        foreach (var mergeColumn in eList)
        {
            _viewColumnSelected.Remove(mergeColumn);
            _viewColumnSource.Add(mergeColumn);
            _viewColumnSource[mergeColumn].IsSelected = true;
        }

        _viewColumnSelected.ReleaseEvents();
        _viewColumnSource.ReleaseEvents();
    }

    private bool ActionCanRemoveColumn(object objParam) => _viewColumnSelected.SelectedCount > 0;

    #endregion Command Remove Item

    #region Command Remove All

    public RelayCommand CommandRemoveAll =>
        _relayCmdRemoveAll ??= new RelayCommand(ActionRemoveAll, ActionCanRemoveAll);

    private void ActionRemoveAll(object objParams)
    {
        // Empties the selected side into the source list and highlights every returned column.
        var eList = _viewColumnSelected.GetAllItems().ToList();
        //Hold the View Column Events
        _viewColumnSelected.HoldEvents();
        _viewColumnSource.HoldEvents();
        //Iterate over the list, adding and removing while selecting
        foreach (var mergeColumn in eList)
        {
            _viewColumnSelected.Remove(mergeColumn);
            _viewColumnSource.Add(mergeColumn);
            _viewColumnSource[mergeColumn].IsSelected = true;
        }

        _viewColumnSelected.ReleaseEvents();
        _viewColumnSource.ReleaseEvents();
    }

    private bool ActionCanRemoveAll(object objParam) => _viewColumnSelected.Count > 0;

    #endregion Command Remove All

    #region Command Move Up

    public RelayCommand CommandMoveUp =>
        _relayCmdMoveUp ??= new RelayCommand(ActionMoveUp, ActionCanMoveUp);

    private void ActionMoveUp(object objParams)
    {
        //Hold the View Column Events
        _viewColumnSelected.HoldEvents();
        _viewColumnSource.HoldEvents();
        //Move all the Merge Columns Up
        _viewColumnSelected.SelectionMoveUp();
        _viewColumnSelected.ReleaseEvents();
        _viewColumnSource.ReleaseEvents();
    }

    /// <summary>
    /// Enablement comes from the selected list alone; the source list plays no part.
    /// </summary>
    private bool ActionCanMoveUp(object objParam) =>
        _viewColumnSelected.SelectionCanMoveUp();

    #endregion Command Move Up

    #region Command Move Down

    public RelayCommand CommandMoveDown =>
        _relayCmdMoveDown ??= new RelayCommand(ActionMoveDown, ActionCanMoveDown);

    private void ActionMoveDown(object objParams)
    {
        //Hold the View Column Events
        _viewColumnSelected.HoldEvents();
        _viewColumnSource.HoldEvents();
        //Move all the Merge Columns Down
        _viewColumnSelected.SelectionMoveDown();
        _viewColumnSelected.ReleaseEvents();
        _viewColumnSource.ReleaseEvents();
    }

    private bool ActionCanMoveDown(object objParam) =>
        _viewColumnSelected.SelectionCanMoveDown();

    #endregion Command Move Down

    #endregion Action Commands
}
