/*
 * Replaces the contents of a ColumnRefCollection with the given column references, in their order;
 * a null sequence just leaves the collection empty.
 */
using DataPlus.Engine.Operation.Definition.Shared;

using System.Collections.Generic;

namespace DataPlus.Engine.Helper
{
    public static class ColumnHelper
    {
        public static void LoadFrom(this ColumnRefCollection columnRefs, IEnumerable<ColumnRef> enumColumns)
        {
            columnRefs.Clear();

            if (enumColumns != null)
            {
                foreach (ColumnRef col in enumColumns)
                {
                    columnRefs.Add(col);
                }
            }
        }
    }
}
