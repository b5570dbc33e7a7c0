/*
 * Serves as the base for option panels: it keeps the IOptionCache passed at construction and
 * exposes it read-only to subclasses, with change notification inherited from NotificationObject.
 */
using DataPlus.WPFGUI.WindowView.Options.Interface;
using WelmeLio.Core.Common;

namespace DataPlus.WPFGUI.WindowView.Options.Pages.Shared
{
  public abstract class OptionPanelBase : NotificationObject
  {
    #region PRIVATE MEMBERS
    private readonly IOptionCache _optionCache;
    #endregion
    #region CONSTRUCTION / DESTRUCTION
    protected OptionPanelBase(IOptionCache optionCache)
    {
      _optionCache = optionCache;
    }
    #endregion
    #region PROTECTED METHODS
    protected IOptionCache OptionCache => _optionCache;
    #endregion
  }
}
