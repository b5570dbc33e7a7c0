/*
 * Holds an external path fixed at construction, empty for the parameterless constructor, and the
 * ExternalItemCollection that currently holds it.
 */
using WelmeLio.Core.Common;

namespace DataPlus.WPFGUI.ViewControl.ColumnMapExternal.Model;

public class ExternalItem : NotificationObject
{
    private ExternalItemCollection? _owner;
    private readonly string        _externalPath;

    public ExternalItem()
    {
        _externalPath = string.Empty;
    }

    public ExternalItem(string path)
    {
        _externalPath = path;
    }

    #region Properties

    public string ExternalPath => _externalPath;

    public ExternalItemCollection? Owner
    {
        get => _owner;
        // Set only from this assembly; the collection assigns it on add and clears it on removal.
        internal set => _owner = value;
    }
    
    #endregion

    #region Notification Fire

    internal void FireChanged()
    {
    }
    
    #endregion
}
