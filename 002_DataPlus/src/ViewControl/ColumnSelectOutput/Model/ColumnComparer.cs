/*
 * Orders merge columns by Ordinal and then by Name under the current culture, with null sorting
 * before any column.
 */
using System;
using System.Collections.Generic;
using DataPlus.Engine.Exchange.Merge;
using WelmeLio.Core.TextTable.Storage.Shared.Extensions;

namespace DataPlus.WPFGUI.ViewControl.ColumnSelectOutput.Model;

public class ColumnComparer : IComparer<MergeColumn>
{
    public int Compare(MergeColumn x, MergeColumn y)
    {
        if (x == null && y == null)
        {
            return 0;
        }

        if (x == null)
        {
            return -1;
        }

        if (y == null)
        {
            return 1;
        }

        // The ordinal difference gives the sign: ordinals 3 and 5 yield -2, so x sorts first;
        // equal ordinals fall back to the name.
        var eCompare = x.Ordinal - y.Ordinal;
        if (eCompare == 0)
        {
            eCompare = string.Compare(x.Name, y.Name, StringComparison.CurrentCulture);
        }

        return eCompare;
    }
}
