/*
 * Orders ColumnRefs by Index, then by Name using the current culture, and puts nulls first.
 * Equality is defined as Compare returning 0, and the hash combines the same two values, so items
 * that compare equal hash alike. Example: Index 2 "B" against Index 2 "A" gives a difference of 0,
 * then the name compare is positive, so "A" sorts first.
 */
namespace DataPlus.Engine.Operation.Definition.Shared
{
    using System;
    using System.Collections.Generic;

    using WelmeLio.Core.Extensions;

    public class ColumnRefComparer : IComparer<ColumnRef>, IEqualityComparer<ColumnRef>
    {
        public int Compare(ColumnRef x, ColumnRef y)
        {
            // Two nulls are equal; a single null sorts before any non-null item.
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


            // The sign of the ordinal difference orders the items, e.g. Index 3 against 5 gives
            // -2; names are only compared when the ordinals match.
            var diff = x.Index - y.Index;
            if (diff == 0)
            {
                diff = string.Compare(x.Name, y.Name, StringComparison.CurrentCulture);
            }
            return diff;
        }

        public bool Equals(ColumnRef x, ColumnRef y)
        {
            return Compare(x, y) == 0;
        }
        public int GetHashCode(ColumnRef obj)
        {
            // Starts from seed 17, mixes in Index, then mixes in the culture-aware hash of Name,
            // or 0 when Name is null.
            return WelmeLio.Core.Extensions.HashCode.HashObject(WelmeLio.Core.Extensions.HashCode.HashObject(17, obj.Index), obj.Name == null ? 0 : StringComparer.CurrentCulture.GetHashCode(obj.Name));
        }

    }
}
