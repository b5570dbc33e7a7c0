/*
 * Represents one row of the mapped list: an external path paired with an optional target
 * MergeColumn, where no column marks the row as a new column. Property changes also notify the
 * owning ColumnMapItemCollection through _PropertyChanged, when an owner is attached.
 */
using WelmeLio.Core.Common;
using WelmeLio.Core.TextTable.Storage.Shared.Extensions;
using DataPlus.Engine.Exchange.Merge;

namespace DataPlus.WPFGUI.ViewControl.ColumnMapExternal.Model
{
    public class ColumnMapItem : NotificationObject
    {
        private ColumnMapItemCollection _owner;

        private string _externalPath;
        private string _columnName;
        private MergeColumn _mapColumn;

        /// <summary>
        /// Only the path is copied from the external item. ColumnName stays null until MapColumn is
        /// first assigned.
        /// </summary>
        public ColumnMapItem(ExternalItem externalItem)
        {
            _externalPath = externalItem.ExternalPath;
            _columnName = null;
            _mapColumn = null;
        }

        public string ExternalPath
        {
            get => _externalPath;
            set => SetAndNotifyChanged( ref _externalPath, value, nameof(ExternalPath), _PropertyChanged);
        }

        public string ColumnName
        {
            get { return _columnName; }
            set => SetAndNotifyChanged(ref _columnName, value, nameof(ColumnName), _PropertyChanged);
        }

        public MergeColumn MapColumn
        {
            get => _mapColumn;
            set
            {
                // When the column changes, ColumnName follows it and becomes empty rather than
                // null when the column is cleared. NewColumn is raised because its value is
                // derived from the column.
                if (SetAndNotifyChanged(ref _mapColumn, value, nameof(MapColumn), _PropertyChanged))
                { ColumnName = ( _mapColumn == null ) ? string.Empty : _mapColumn.Name; RaisePropertyChanged( "NewColumn"); }
            }
        }

        public bool NewColumn => _mapColumn == null;
        public string DisplayName => _mapColumn.DisplayName( );

        public ColumnMapItemCollection Owner
        {
            get => _owner;
            internal set => _owner = value;
        }

        private void _PropertyChanged(string name, object value) { _owner?._ItemPropertyChanged(this); }
    }
}
