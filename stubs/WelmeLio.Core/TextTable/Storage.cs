// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.Shared.Interface
{
    /// <summary>
    /// A column description that a new column can be copied from.
    /// </summary>
    public interface IColumnEx : IDataColumn
    {
    }

    public interface IDataColumnCollection
    {
        int Count { get; }

        IDataColumn this[int index] { get; }

        /// <summary>
        /// the index of the column of that name (exact, else ignoring case), -1 when absent
        /// </summary>
        int FindIndexByName(string name);

        bool IsIndexInRange(int index);
    }

    /// <summary>
    /// Makes the columns of a collection.
    /// </summary>
    public interface IEntityFactory
    {
        IDataColumn CreateColumn(IDataColumnCollection columnsOwner);

        IDataColumn CreateColumn(IDataColumnCollection columnsOwner, IColumnEx column);

        IDataColumn CreateColumn(IDataColumnCollection columnsOwner, BinaryReader binaryReader);
    }

    /// <summary>
    /// A row of a table: its unique ID and a cell per column (found by the column's ID).
    /// </summary>
    public interface ITextRow
    {
        ulong ID { get; }

        string this[IDataColumn column] { get; set; }
    }

    public interface ITextRowCollection
    {
        int Count { get; }

        ITextRow this[int index] { get; }

        /// <summary>
        /// the row of that ID, null when absent
        /// </summary>
        ITextRow FindID(ulong rowID);
    }

    internal interface IColumnIdSource
    {
        uint NextID();
    }
}

namespace WelmeLio.Core.TextTable.Storage.Shared.Storage
{
    /// <summary>
    /// A column: equal to (and hashed as) any column of the same ID, so the columns a definition holds
    /// match the columns read afresh from the same file.
    /// </summary>
    public class DataColumn : IDataColumn, IColumnEx
    {
        public DataColumn(IDataColumnCollection columnsOwner)
        {
            ID = (columnsOwner as IColumnIdSource)?.NextID() ?? 0;
            Name = string.Empty;
        }

        public DataColumn(IDataColumnCollection columnsOwner, IColumnEx column, bool newID)
        {
            ID = newID ? (columnsOwner as IColumnIdSource)?.NextID() ?? 0 : column.ID;
            Name = column.Name;
        }

        public DataColumn(IDataColumnCollection columnsOwner, BinaryReader binaryReader)
        {
            ID = binaryReader.ReadUInt32();
            Name = binaryReader.ReadString();
        }

        public uint ID { get; internal set; }

        public string Name { get; set; }

        public int Ordinal { get; internal set; } = -1;

        public override bool Equals(object obj) => obj is DataColumn column && column.ID == ID;

        public override int GetHashCode() => ID.GetHashCode();
    }

    /// <summary>
    /// The columns of a table, in order. IDs are unique in a collection: a column added with no ID,
    /// or with one already used, gets the next free one; copies keep their IDs.
    /// </summary>
    public class DataColumnCollection<T> : IDataColumnCollection, IColumnIdSource, IEnumerable<T>
        where T : DataColumn
    {
        private readonly IEntityFactory _factory;
        private readonly List<T> _columns = new List<T>();
        private uint _lastID;

        public DataColumnCollection(IEntityFactory factory)
        {
            _factory = factory;
        }

        public DataColumnCollection(IEntityFactory factory, DataColumnCollection<DataColumn> columnsCopy) : this(factory)
        {
            foreach (DataColumn column in columnsCopy)
                AddColumn((T)factory.CreateColumn(this, column));
        }

        public int Count => _columns.Count;

        public T this[int index] => _columns[index];

        IDataColumn IDataColumnCollection.this[int index] => _columns[index];

        public bool IsIndexInRange(int index) => index >= 0 && index < _columns.Count;

        public int FindIndexByName(string name)
        {
            int index = _columns.FindIndex(column => string.Equals(column.Name, name, StringComparison.Ordinal));
            return index != -1 ? index : _columns.FindIndex(column => string.Equals(column.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public T FindByName(string name)
        {
            int index = FindIndexByName(name);
            return index == -1 ? null : _columns[index];
        }

        public T FindID(uint columnID) => _columns.Find(column => column.ID == columnID);

        /// <summary>
        /// true when a column of the same ID is in the collection
        /// </summary>
        public bool Contains(T column) => column != null && FindID(column.ID) != null;

        /// <summary>
        /// adds a new column of that name (copied from the given column when there is one)
        /// </summary>
        public T Add(string name, IColumnEx columnCopy)
        {
            T column = (T)(columnCopy == null ? _factory.CreateColumn(this) : _factory.CreateColumn(this, columnCopy));
            column.Name = name ?? string.Empty;
            return AddColumn(column);
        }

        protected T AddColumn(T column)
        {
            if (column.ID == 0 || FindID(column.ID) != null)
                column.ID = NextID();

            _lastID = Math.Max(_lastID, column.ID);
            column.Ordinal = _columns.Count;
            _columns.Add(column);
            return column;
        }

        uint IColumnIdSource.NextID() => NextID();

        public IEnumerator<T> GetEnumerator() => _columns.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _columns.GetEnumerator();

        private uint NextID()
        {
            foreach (T column in _columns)
                _lastID = Math.Max(_lastID, column.ID);
            return ++_lastID;
        }
    }
}

namespace WelmeLio.Core.TextTable.Storage.TextStore.Interface
{
    /// <summary>
    /// A table of text cells.
    /// </summary>
    public interface ITextStore
    {
        ITextRowCollection Rows { get; }

        IDataColumnCollection Columns { get; }
    }
}

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces
{
    public interface ICell
    {
        ITextRow Row { get; }
    }
}

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation
{
    /// <summary>
    /// One cell of a table: its row (the iterator that yields it knows its column).
    /// </summary>
    public class Cell : ICell
    {
        public Cell(ITextRow row)
        {
            Row = row;
        }

        public ITextRow Row { get; }
    }
}
