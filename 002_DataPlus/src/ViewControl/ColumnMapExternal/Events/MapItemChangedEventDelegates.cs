/*
 * Declares the handler signature for map item changes raised by a ColumnMapItemCollection.
 */
using DataPlus.WPFGUI.ViewControl.ColumnMapExternal.Model;

namespace DataPlus.WPFGUI.ViewControl.ColumnMapExternal.Events
{
    public delegate void MapItemChangedEventDelegate(ColumnMapItemCollection sender, MapItemChangedEventArgs args);
}
