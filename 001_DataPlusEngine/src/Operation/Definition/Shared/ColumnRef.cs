/*
 * Wraps a MergeColumn as a definition element and exposes its ordinal, ID and name as read-only
 * pass-throughs. The wrapped column itself is left out of XML serialization by XmlIgnore.
 */
using System;
using System.Xml.Serialization;

using DataPlus.Engine.Exchange.Merge;

// ReSharper disable once CheckNamespace
namespace DataPlus.Engine.Operation.Definition.Shared
{
    public class ColumnRef : OperationElement_Base
    {
        private readonly MergeColumn _column;

        /// <summary>
        /// A null column throws ArgumentNullException, so instances built here always hold a
        /// column.
        /// </summary>
        public ColumnRef(MergeColumn column)
        {
            if (column == null) throw new ArgumentNullException();
            _column = column;
        }

        /// <summary>
        /// The copy wraps the same MergeColumn object as the source; only the wrapper is new.
        /// </summary>
        internal ColumnRef(ColumnRef ruleCopy)
        {
            _column = ruleCopy.DataColumn;
        }

        [XmlIgnore]
        public MergeColumn DataColumn
        {
            get { return _column; }
        }

        /// <summary>
        /// Mirrors the column's Ordinal; ColumnRefComparer sorts on this first.
        /// </summary>
        public int Index
        {
            get { return _column.Ordinal; }
        }

        public uint ID
        {
            get { return _column.ID; }
        }

        public string Name
        {
            get { return _column.Name; }
        }

        public override bool CanExecute()
        {
            return _column != null;
        }

        public override object Clone()
        {
            return new ColumnRef(this);
        }
    }
}
