// Stand-in for the DataApp.Shared library, which is not available: only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using WelmeLio.Core.TextTable.Storage.TextStore.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace DataApp.Shared.Engine.Exchange.Model
{
    /// <summary>
    /// The cells of one row as a source read them.
    /// </summary>
    public class SourceData
    {
        public List<string> Cells { get; } = new List<string>();
    }
}

namespace DataApp.Shared.Engine.Exchange.Stage
{
    /// <summary>
    /// The columns of a staged table: IDs in column order.
    /// </summary>
    public class StageColumnCollection : DataColumnCollection<DataColumn>
    {
        public StageColumnCollection() : base(new StageColumnFactory())
        {
        }

        /// <summary>
        /// adds a copy of the column (same ID and name)
        /// </summary>
        public DataColumn AddNewCopy(DataColumn column)
        {
            return AddColumn(new DataColumn(this, column, false));
        }

        private class StageColumnFactory : IEntityFactory
        {
            public IDataColumn CreateColumn(IDataColumnCollection columnsOwner) => new DataColumn(columnsOwner);

            public IDataColumn CreateColumn(IDataColumnCollection columnsOwner, IColumnEx column) => new DataColumn(columnsOwner, column, false);

            public IDataColumn CreateColumn(IDataColumnCollection columnsOwner, BinaryReader binaryReader) => new DataColumn(columnsOwner, binaryReader);
        }
    }

    /// <summary>
    /// A row of a staged table; a cell is found by its column's ID.
    /// </summary>
    public class StageRow : ITextRow
    {
        private readonly StageColumnCollection _columns;
        private readonly List<string> _cells = new List<string>();

        internal StageRow(StageColumnCollection columns, ulong rowID)
        {
            _columns = columns;
            ID = rowID;
        }

        public ulong ID { get; }

        public string this[int index]
        {
            get => index < _cells.Count ? _cells[index] : string.Empty;
            set
            {
                while (_cells.Count <= index)
                    _cells.Add(string.Empty);
                _cells[index] = value;
            }
        }

        /// <summary>
        /// the cell of the column of that ID; null when the table has no such column
        /// </summary>
        public string this[IDataColumn column]
        {
            get
            {
                DataColumn own = _columns.FindID(column.ID);
                return own == null ? null : this[own.Ordinal];
            }
            set
            {
                DataColumn own = _columns.FindID(column.ID) ?? throw new ArgumentException("The table has no column " + column.Name);
                this[own.Ordinal] = value;
            }
        }
    }

    public class StageRowCollection : ITextRowCollection, IEnumerable<StageRow>
    {
        private readonly List<StageRow> _rows = new List<StageRow>();
        private readonly Dictionary<ulong, StageRow> _byID = new Dictionary<ulong, StageRow>();

        public int Count => _rows.Count;

        public StageRow this[int index] => _rows[index];

        ITextRow ITextRowCollection.this[int index] => _rows[index];

        public bool IsIndexInRange(int index) => index >= 0 && index < _rows.Count;

        public void Add(StageRow row)
        {
            _rows.Add(row);
            _byID[row.ID] = row;
        }

        public void Clear()
        {
            _rows.Clear();
            _byID.Clear();
        }

        public StageRow FindID(ulong rowID) => _byID.TryGetValue(rowID, out StageRow row) ? row : null;

        ITextRow ITextRowCollection.FindID(ulong rowID) => FindID(rowID);

        public IEnumerator<StageRow> GetEnumerator() => _rows.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _rows.GetEnumerator();
    }

    /// <summary>
    /// A staged table: columns and rows, rows with IDs unique in the table.
    /// </summary>
    public class StageTableHeadless : ITextStore
    {
        private ulong _lastRowID;

        public StageTableHeadless(StageColumnCollection columns)
        {
            Columns = columns;
        }

        public StageColumnCollection Columns { get; }

        public StageRowCollection Rows { get; } = new StageRowCollection();

        IDataColumnCollection ITextStore.Columns => Columns;

        ITextRowCollection ITextStore.Rows => Rows;

        /// <summary>
        /// a new row (not yet added) with the next ID
        /// </summary>
        public StageRow CreateRow() => new StageRow(Columns, ++_lastRowID);

        protected StageRow CreateRow(ulong rowID)
        {
            _lastRowID = Math.Max(_lastRowID, rowID);
            return new StageRow(Columns, rowID);
        }
    }

    /// <summary>
    /// The preview table, and blocks of cells taken from it.
    /// </summary>
    public class StageTable : StageTableHeadless
    {
        public StageTable() : base(new StageColumnCollection())
        {
        }

        /// <summary>
        /// copies a cell of the source table in, under the same row ID and column ID
        /// </summary>
        public void AddCell(StageTable source, ITextRow row, DataColumn column)
        {
            DataColumn ownColumn = Columns.FindID(column.ID) ?? Columns.AddNewCopy(column);
            StageRow ownRow = Rows.FindID(row.ID);
            if (ownRow == null)
            {
                ownRow = CreateRow(row.ID);
                Rows.Add(ownRow);
            }
            ownRow[ownColumn] = source.Rows.FindID(row.ID)?[column] ?? string.Empty;
        }

        /// <summary>
        /// the row's cells by column name (the names the request templates use)
        /// </summary>
        public IDictionary<string, string> GetRowData(int rowIndex)
        {
            Dictionary<string, string> rowData = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (DataColumn column in Columns)
                rowData.TryAdd(column.Name, Rows[rowIndex][column]);
            return rowData;
        }
    }
}

namespace DataApp.Shared.Engine.Exchange.Stage.Extras
{
    /// <summary>
    /// Walks the cells of some columns over a range of rows, row by row.
    /// </summary>
    public class CellIteratorStage
    {
        private readonly StageTable _table;
        private readonly List<DataColumn> _columns;
        private readonly int _startRow;
        private readonly int _endRow;

        public CellIteratorStage(StageTable table, IEnumerable<DataColumn> columns, int startRow, int endRow)
        {
            _table = table;
            _columns = new List<DataColumn>(columns);
            _startRow = Math.Max(0, startRow);
            _endRow = Math.Min(endRow, table.Rows.Count - 1);
        }

        /// <summary>
        /// the column of the current cell
        /// </summary>
        public IDataColumn Column { get; private set; }

        public IEnumerable<ICell> Cells()
        {
            for (int rowIndex = _startRow; rowIndex <= _endRow; rowIndex++)
            {
                foreach (DataColumn column in _columns)
                {
                    Column = column;
                    yield return new Cell(_table.Rows[rowIndex]);
                }
            }
        }
    }
}
