/*
 * Serves as the base for option pages. It holds the settings container given at construction and
 * exposes it to subclasses, which supply PageOpen and Title. PageClose drops the container, so
 * afterwards SettingsContainer is null and HasContainer returns false.
 */
using DataPlus.WPFGUI.WindowView.Options.Interface;
using WelmeLio.Core.Common;

namespace DataPlus.WPFGUI.WindowView.Options.Pages.Shared
{
  public abstract class OptionPageBase : NotificationObject
  {
    #region PRIVATE MEMBERS
    private ISettingsContainer _settingsContainer;
    #endregion
    #region CONSTRUCTION / DESTRUCTION
    protected OptionPageBase(ISettingsContainer settingsContainer)
    {
      _settingsContainer = settingsContainer;
    }
    #endregion
    #region INTERFACE_ICanOpenClose
    /// <summary>
    /// Called after page has been opened.
    /// <para>Take care not to call expensive methods as this reflects on UI.</para>
    /// </summary>
    protected internal abstract void PageOpen();

    /// <summary>
    /// The derived pages call this last, after cleanup of their own that may still need the
    /// container.
    /// </summary>
    protected internal virtual void PageClose()
    {
      _settingsContainer = null;
    }
    #endregion
    #region INTERFACE_IOptionPageBase
    public abstract string Title { get; }
    #endregion
    #region PROTECTED METHODS
    protected ISettingsContainer SettingsContainer => _settingsContainer;
    protected bool HasContainer => _settingsContainer != null;
    #endregion
  }
}
