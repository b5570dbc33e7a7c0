/*
 * Event data carrying the one ColumnMapItem whose change is being reported.
 */
using DataPlus.WPFGUI.ViewControl.ColumnMapExternal.Model;

namespace DataPlus.WPFGUI.ViewControl.ColumnMapExternal.Events;

public class MapItemChangedEventArgs(ColumnMapItem tItem)
{
    private readonly ColumnMapItem _tItem = tItem;

    public ColumnMapItem Item => _tItem;
}
