/*
 * Treats two merge columns as equal when their IDs match, ignoring name and ordinal, and hashes on
 * the ID alone so columns that compare equal also hash alike.
 */
using System.Collections.Generic;
using DataPlus.Engine.Exchange.Merge;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.TextTable.Storage.Shared.Extensions;

namespace DataPlus.WPFGUI.ViewControl.ColumnSelectOutput.Model;

public class ColumnEqualityComparer : IEqualityComparer<MergeColumn>
{
    public bool Equals(MergeColumn x, MergeColumn y)
    {
        return Compare(x, y) == 0;
    }

    public int GetHashCode(MergeColumn obj)
    {
        return WelmeLio.Core.Extensions.HashCode.HashObject(17, obj.ID);
    }

    private int Compare(MergeColumn x, MergeColumn y)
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

        // Only a zero result is used, by Equals, and the difference is zero exactly when the two
        // IDs match.
        return (int)(x.ID - y.ID);
    }
}
