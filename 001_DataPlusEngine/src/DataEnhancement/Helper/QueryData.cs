/*
 * Carries one row's state for a query: its index, its row ID, a flag to skip it, and a dictionary
 * of named string values for that row.
 */
using System.Collections.Generic;

#pragma warning disable 1591

namespace DataPlus.Engine.DataEnhancement.Helper
{
    internal class QueryData
    {
        private int _rowIndex;
        private ulong _rowID;
        private bool _skipRow;
        /// <summary>
        /// Created once and never replaced; callers fill it through QueryValues.
        /// </summary>
        private readonly Dictionary<string, string>
            _queryValues = new Dictionary<string, string>();

        public QueryData()
        {
        }

        public int RowIndex
        {
            get => _rowIndex;
            set => _rowIndex = value;
        }

        public ulong RowID
        {
            get => _rowID;
            set => _rowID = value;
        }

        public bool SkipRow
        {
            get => _skipRow;
            set => _skipRow = value;
        }

        public Dictionary<string, string> QueryValues => _queryValues;
    }
}
