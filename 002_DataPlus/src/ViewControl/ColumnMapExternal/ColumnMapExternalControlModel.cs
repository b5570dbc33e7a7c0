/*
 * Drives a column-mapping panel where a source list of external paths feeds a list of mapped
 * columns through seven commands that add, remove and reorder entries. Each command that changes
 * the lists first copies the items it will work on. It then brackets its changes with HoldEvents
 * and ReleaseEvents on both the mapped and source collections, releasing them in the same order
 * they were held. The can-execute callbacks read counts or selection state from those collections.
 * A separate hold flag lets a caller put off clearing the mapped list until UpdatesRelease is
 * called.
 */
using System.Collections.Generic;
using System.Linq;
using DataPlus.WPFGUI.Model;
using DataPlus.WPFGUI.ViewControl.ColumnMapExternal.Model;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;


namespace DataPlus.WPFGUI.ViewControl.ColumnMapExternal
{
    public class ColumnMapExternalControlModel : NotificationObject
    {
        private string _sourceTitle  = "Source Paths";
        private string _selectedTitle = "Mapped Columns";

        /// <summary>
        /// _holdUpdates marks an active hold, and _delayedReset is the pending-clear flag that
        /// UpdatesRelease acts on when the hold ends.
        /// </summary>
        private bool _holdUpdates = false;
        private bool _delayedReset = false;


        /// <summary>
        /// All three collections are created once in the constructor and are readonly, so bindings
        /// always see the same instances.
        /// </summary>
        private readonly ColumnSourceCollection               _viewColumnSource;
        private readonly ExternalItemCollection               _viewMapSource;
        private readonly ColumnMapItemCollection              _viewMapSelected;

        private RelayCommand _relayCmdAddEmpty;
        private RelayCommand _relayCmdAddAll;
        private RelayCommand _relayCmdAddColumn;
        private RelayCommand _relayCmdRemoveColumn;
        private RelayCommand _relayCmdRemoveAll;
        private RelayCommand _relayCmdMoveUp;
        private RelayCommand _relayCmdMoveDown;

        public ColumnMapExternalControlModel()
        {
            _viewColumnSource = new ColumnSourceCollection(true);
            _viewMapSource = new ExternalItemCollection( );
            _viewMapSelected = new ColumnMapItemCollection( );
        }

        /// <summary>
        /// Where the 'target' column information comes from - given to the _viewColumnSource
        /// </summary>
        public IDataColumnCollection SourceColumns
        {
            get { return _viewColumnSource.SourceColumns; }
            set { _viewColumnSource.SourceColumns = value; }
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

        public bool UpdatesHeld => _holdUpdates;

        /// <summary>
        /// Returns false and changes nothing if a hold is already active, so holds do not nest.
        /// Starting a new hold also drops any pending reset.
        /// </summary>
        public bool UpdatesHold( )
        {
            if (_holdUpdates) return false;
            _holdUpdates = true; _delayedReset = false;
            return true;
        }

        /// <summary>
        /// Returns true only when ending the hold actually cleared the mapped list because a reset
        /// was pending. Returns false if no hold was active or no reset was pending.
        /// </summary>
        public bool UpdatesRelease( )
        {
            if (!_holdUpdates) return false;
            _holdUpdates = false;
            if (_delayedReset) { _delayedReset = false; _viewMapSelected.Clear( ); return true; }
            return false;
        }

        public ColumnSourceCollection ViewColumnSource => _viewColumnSource;
        public ExternalItemCollection ViewMapSource => _viewMapSource;
        public ColumnMapItemCollection ViewMapSelected => _viewMapSelected;

        /// <summary>
        /// Each command is built on first access and cached in its field, so the view binds to one
        /// instance per command.
        /// </summary>
        public RelayCommand CommandAddEmpty => _relayCmdAddEmpty ?? ( _relayCmdAddEmpty = new RelayCommand(ActionAddEmpty, ActionCanAddEmpty) );
        public RelayCommand CommandAddAll => _relayCmdAddAll ?? ( _relayCmdAddAll = new RelayCommand(ActionAddAll, ActionCanAddAll) );
        public RelayCommand CommandAddColumn => _relayCmdAddColumn ?? ( _relayCmdAddColumn = new RelayCommand(ActionAddColumn, ActionCanAddColumn) );
        public RelayCommand CommandRemoveColumn => _relayCmdRemoveColumn ?? ( _relayCmdRemoveColumn = new RelayCommand(ActionRemoveColumn, ActionCanRemoveColumn) );
        public RelayCommand CommandRemoveAll => _relayCmdRemoveAll ?? ( _relayCmdRemoveAll = new RelayCommand(ActionRemoveAll, ActionCanRemoveAll) );
        public RelayCommand CommandMoveUp => _relayCmdMoveUp ?? ( _relayCmdMoveUp = new RelayCommand(ActionMoveUp, ActionCanMoveUp) );
        public RelayCommand CommandMoveDown => _relayCmdMoveDown ?? ( _relayCmdMoveDown= new RelayCommand(ActionMoveDown, ActionCanMoveDown) );

        private void ActionAddEmpty(object objParams)
        {
            // Appends a blank ExternalItem to the mapped list. The matching can-execute always
            // returns true, so this command is never disabled.
            ExternalItem newItem = new ExternalItem( );
            _viewMapSelected.Add(newItem);
        }

        private bool ActionCanAddEmpty(object objParam)
        {
            return true;
        }

        private void ActionAddAll(object objParams)
        {
            // ToList copies the source items before anything is added, so the loop works on a
            // fixed list rather than a live enumeration.
            List<ExternalItem> addColumns = _viewMapSource.GetAllItems( ).ToList( );
            _viewMapSelected.HoldEvents( );
            _viewMapSource.HoldEvents( );
            // Each added item is looked up in the mapped list by its source item and marked
            // selected. For example, adding three paths leaves exactly those three highlighted in
            // the mapped list.
            foreach (ExternalItem newItem in addColumns) { _viewMapSelected.Add(newItem); _viewMapSelected[newItem].IsSelected = true; }
            _viewMapSelected.ReleaseEvents( );
            _viewMapSource.ReleaseEvents( );
        }

        private bool ActionCanAddAll(object objParam)
        {
            return _viewMapSource.Count > 0;
        }

        private void ActionAddColumn(object objParams)
        {
            // Same flow as add-all but takes only the source items that are currently selected.
            // The command is enabled only while SelectedCount is above zero.
            List<ExternalItem> addColumns = _viewMapSource.GetSelectedItems( ).ToList( );
            _viewMapSelected.HoldEvents( );
            _viewMapSource.HoldEvents( );
            foreach (ExternalItem newItem in addColumns) { _viewMapSelected.Add(newItem); _viewMapSelected[newItem].IsSelected = true; }
            _viewMapSelected.ReleaseEvents( );
            _viewMapSource.ReleaseEvents( );
        }

        private bool ActionCanAddColumn(object objParam)
        {
            return _viewMapSource.SelectedCount > 0;
            
        }


        private void ActionRemoveColumn(object objParams)
        {
            // The selected mapped items are copied first because the loop removes them from the
            // same collection they were read from.
            List<ColumnMapItem> removeColumns = _viewMapSelected.GetSelectedItems( ).ToList( );
            _viewMapSelected.HoldEvents( );
            _viewMapSource.HoldEvents( );
            foreach (ColumnMapItem item in removeColumns) { _viewMapSelected.Remove(item); }
            _viewMapSelected.ReleaseEvents( );
            _viewMapSource.ReleaseEvents( );
        }

        private bool ActionCanRemoveColumn(object objParam)
        {
            return _viewMapSelected.SelectedCount > 0;
        }


        private void ActionRemoveAll(object objParams)
        {
            // Removes every mapped item, working from a copy of the full list. The command is
            // enabled only while the mapped list is non-empty.
            List<ColumnMapItem> removeColumns = _viewMapSelected.GetAllItems( ).ToList( );
            _viewMapSelected.HoldEvents( );
            _viewMapSource.HoldEvents( );
            foreach (ColumnMapItem item in removeColumns) { _viewMapSelected.Remove(item); }
            _viewMapSelected.ReleaseEvents( );
            _viewMapSource.ReleaseEvents( );
        }

        private bool ActionCanRemoveAll(object objParam)
        {
            return _viewMapSelected.Count > 0;
        }

        private void ActionMoveUp(object objParams)
        {
            _viewMapSelected.HoldEvents( );
            _viewMapSource.HoldEvents( );
            // Reordering is left to the collection. The command is disabled whenever
            // SelectionCanMoveUp reports that the selection cannot move.
            _viewMapSelected.SelectionMoveUp( );
            _viewMapSelected.ReleaseEvents( );
            _viewMapSource.ReleaseEvents( );
        }

        private bool ActionCanMoveUp(object objParam)
        {
            return _viewMapSelected.SelectionCanMoveUp( );
        }

        private void ActionMoveDown(object objParams)
        {
            _viewMapSelected.HoldEvents( );
            _viewMapSource.HoldEvents( );
            // Mirrors move-up, with enablement taken from SelectionCanMoveDown.
            _viewMapSelected.SelectionMoveDown( );
            _viewMapSelected.ReleaseEvents( );
            _viewMapSource.ReleaseEvents( );
        }

        private bool ActionCanMoveDown(object objParam)
        {
            return _viewMapSelected.SelectionCanMoveDown( );
        }

    }
}
