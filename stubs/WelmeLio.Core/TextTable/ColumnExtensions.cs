// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace WelmeLio.Core.TextTable.Storage.Shared.Extensions
{
    public static class ColumnExtensions
    {
        /// <summary>
        /// the name a column is shown and addressed by in templates; empty for no column
        /// </summary>
        public static string DisplayName(this IDataColumn column)
        {
            return column?.Name ?? string.Empty;
        }
    }
}
