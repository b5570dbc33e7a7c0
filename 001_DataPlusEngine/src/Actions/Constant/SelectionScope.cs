/*
 * Lists the extents a selection can cover, from everything to nothing.
 */
namespace DataPlus.Engine.Actions.Constant
{
    public enum SelectionScope
    {
        All,
        None,
        Cell,
        Column,
        Row
    }
}
