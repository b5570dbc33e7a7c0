// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
namespace WelmeLio.Core.Collections.Events
{
    /// <summary>
    /// The names a change is announced under; one change raises every name of its kind (see SyncableIndexedNotify).
    /// </summary>
    public enum CollectionChangeAction
    {
        Add,
        Insert,
        Added,
        Remove,
        Removing,
        SetItem,
        Removed,
        ItemRemoved,
        Update,
        Edit,
        Move,
        Moved,
        Replace,
        Swap,
        Clear,
        ClearAll,
        Reset,
        ResetAll,
        Load,
        Restored,
        Copy,
        AddRange
    }
}
