/*
 * Backs the options page for proxy and update-check settings. Proxy and update preferences are
 * read and written through ApplicationSettings, and each raises change notifications only when the
 * stored value really changes. PageOpen locates an IAppUpdateService and starts a 150 ms
 * DispatcherTimer. Each tick compares the service's LastStateChange with the last value seen. On a
 * difference it rebuilds the status text and invalidates the cached next-check date. PageClose
 * unhooks the timer and drops the service, so HaveUpdateService and both commands do something
 * only between PageOpen and PageClose.
 */
using System;
using System.Text;
using System.Windows.Threading;
using DataPlus.WPFGUI.WindowView.Options.Interface;
using DataPlus.WPFGUI.WindowView.Options.Pages.Shared;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Constant;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Model;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.Helper;

namespace DataPlus.WPFGUI.WindowView.Options.Pages
{
  public class OptionPageNetworkModel : OptionPageBase
  {
    #region PRIVATE MEMBERS
    /// <summary>
    /// Stays null when no IAppUpdateService is registered, and every update action checks for that
    /// before using it.
    /// </summary>
    private IAppUpdateService _appUpdateService;
    private UpdateShareStateModel _updateState;
    /// <summary>
    /// A lazily computed next-check date. Null means NextUpdate recomputes it on its next read.
    /// </summary>
    private DateTime? _updateNext;
    /// <summary>
    /// MinValue acts as "never seen", so the first tick with any other LastStateChange refreshes
    /// the status.
    /// </summary>
    private DateTime _lastUpdateChange = DateTime.MinValue;
    private string _updateStateMessage = string.Empty;

    private RelayCommand _relayCmdUpdateShow;
    private RelayCommand _relayCmdUpdateReset;

    private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();
    #endregion
    #region CONSTRUCTION / DESTRUCTION
    public OptionPageNetworkModel(ISettingsContainer settingsContainer) : base(settingsContainer)
    {
    }
    #endregion
    #region INTERFACE_IOptionPageBase
    public override string Title => "Network Settings";
    #endregion
    #region INTERFACE_ICanOpenClose
    protected internal override void PageOpen()
    {
      _appUpdateService = ZoneApplication.Current.Services.TryLocate<IAppUpdateService>();

      // Subscribed here and removed in PageClose.
      _timerUpdate.Tick += _timerUpdate_Tick;
      _timerUpdate.Interval = TimeSpan.FromMilliseconds(150);
      // A DispatcherTimer ticks on the dispatcher thread, so the property notifications raised
      // from the tick handler happen there.
      _timerUpdate.IsEnabled = true;
    }

    protected internal override void PageClose()
    {
      _timerUpdate.Tick -= _timerUpdate_Tick;
      _timerUpdate.IsEnabled = false;

      _appUpdateService = null;

      base.PageClose();
    }
    #endregion
    #region PUBLIC PROPERTY / COMMAND
    public bool UseProxy
    {
      get => SettingsContainer.ApplicationSettings.GetValue("Proxy/Enabled", false);
      set {
        if(SettingsContainer.ApplicationSettings.SetValue("Proxy/Enabled", value))
        {
          RaisePropertyChanged();
        }
      }
    }

    public string ProxyAddress
    {
      get => SettingsContainer.ApplicationSettings.GetValue("Proxy/Address", string.Empty);
      set {
        if(SettingsContainer.ApplicationSettings.SetValue("Proxy/Address", value))
        {
          RaisePropertyChanged();
        }
      }
    }

    public int ProxyPort
    {
      get => SettingsContainer.ApplicationSettings.GetValue("Proxy/Port", 8080);
      set {
        if(SettingsContainer.ApplicationSettings.SetValue("Proxy/Port", value))
        {
          RaisePropertyChanged();
        }
      }
    }

    /// <summary>
    /// ProxyBypassLocalYes and ProxyBypassLocalNo expose one stored flag as a complementary pair.
    /// Setting either one writes the shared setting through _ProxyBypassLocal, which notifies both.
    /// </summary>
    public bool ProxyBypassLocalYes
    {
      get => _ProxyBypassLocal;
      set => _ProxyBypassLocal = value;
    }

    public bool ProxyBypassLocalNo
    {
      get => !_ProxyBypassLocal;
      set => _ProxyBypassLocal = !value;
    }

    /// <summary>
    /// False before PageOpen, after PageClose, or when the service locator found nothing.
    /// </summary>
    public bool HaveUpdateService => _appUpdateService != null;

    public int UpdatePeriod
    {
      get => SettingsContainer.ApplicationSettings.GetValue("Application/Updates/CheckPeriod", 7);
      set {
        if(SettingsContainer.ApplicationSettings.SetValue("Application/Updates/CheckPeriod", value))
        {
          // Clearing the cached date makes NextUpdate recompute with the new period, and the
          // second notification tells the view to read it.
          _updateNext = null;
          RaisePropertyChanged();
          RaisePropertyChanged(nameof(NextUpdate));
        }
      }
    }

    public bool UpdateEnabled
    {
      get => SettingsContainer.ApplicationSettings.GetValue("Application/Updates/Enabled", true);
      set {
        if(SettingsContainer.ApplicationSettings.SetValue("Application/Updates/Enabled", value))
        {
          RaisePropertyChanged();
        }
      }
    }

    public bool UpdateDownload
    {
      get => SettingsContainer.ApplicationSettings.GetValue("Application/Updates/Download", true);
      set {
        if(SettingsContainer.ApplicationSettings.SetValue("Application/Updates/Download", value))
        {
          RaisePropertyChanged();
        }
      }
    }

    public string UpdateStatus
    {
      get => _updateStateMessage;
      set => this.SetAndNotify(ref _updateStateMessage, value);
    }

    public DateTime NextUpdate
    {
      get {
        if(!_updateNext.HasValue)
        {
          // GetValueDirect bypasses the cache, so a LastCheck written by the update service is
          // seen. If none is stored, now is used: with the default period of 7, the result is
          // seven days from now.
          DateTime dtNext = SettingsContainer.ApplicationSettings.GetValueDirect("Application/Updates/LastCheck", DateTime.Now);
          _updateNext = dtNext + TimeSpan.FromDays(UpdatePeriod);
        }

        return _updateNext.Value;
      }
    }

    /// <summary>
    /// Each command is created on first access and then reused.
    /// </summary>
    public RelayCommand CommandUpdateShow => _relayCmdUpdateShow ?? (_relayCmdUpdateShow = new RelayCommand(ActionUpdateShow));
    public RelayCommand CommandUpdateReset => _relayCmdUpdateReset ?? (_relayCmdUpdateReset = new RelayCommand(ActionUpdateReset));
    #endregion
    #region PRIVATE
    /// <summary>
    /// Holds the single stored flag behind the Yes/No pair. Its setter raises notifications for the
    /// two public names rather than its own.
    /// </summary>
    private bool _ProxyBypassLocal
    {
      get => SettingsContainer.ApplicationSettings.GetValue("Proxy/BypassLocal", true);
      set {
        if(SettingsContainer.ApplicationSettings.SetValue("Proxy/BypassLocal", value))
        {
          RaisePropertyChanged(nameof(ProxyBypassLocalYes));
          RaisePropertyChanged(nameof(ProxyBypassLocalNo));
        }
      }
    }

    private void ActionUpdateShow(object objParam)
    {
      if(_appUpdateService == null)
      {
        return;
      }

      _appUpdateService.ShowDialog();
    }

    private void ActionUpdateReset(object objParam)
    {
      if(_appUpdateService == null)
      {
        return;
      }

      _appUpdateService.ResetUpdates();
    }

    /// <summary>
    /// Polls the service instead of subscribing to it, and does work only when the state timestamp
    /// has moved.
    /// </summary>
    private void _timerUpdate_Tick(object sender, EventArgs e)
    {
      if(_appUpdateService == null)
      {
        return;
      }

      if(_appUpdateService.LastStateChange != _lastUpdateChange)
      {
        _lastUpdateChange = _appUpdateService.LastStateChange;
        // The state snapshot is stored before UpdateUpdateStatus runs, because that method reads
        // _updateState.
        _updateState = _appUpdateService.UpdateState;
        UpdateStatus = UpdateUpdateStatus();
        // A new update state may mean a new LastCheck, so the next-check date is invalidated and
        // re-read.
        _updateNext = null;
        RaisePropertyChanged(nameof(NextUpdate));
      }
    }

    /// <summary>
    /// Builds the status text from _updateState. Fetching gives "In progress.", and Failed gives
    /// "Failed." followed by any error message on a new line. Fetched adds a text for the update
    /// result: "Up to date." or "Version X is available/downloaded." with the service's NewVersion.
    /// </summary>
    private string UpdateUpdateStatus()
    {
      StringBuilder stb = new StringBuilder();
      if(_updateState != null)
      {
        switch(_updateState.ProcessState)
        {
          case UpdateProcessState.Fetching:
            stb.Append("In progress.");
            break;
          case UpdateProcessState.Failed:
            stb.Append("Failed.");
            if(!string.IsNullOrEmpty(_updateState.ErrorMessage))
            {
              stb.AppendLine();
              stb.Append(_updateState.ErrorMessage);
            }
            break;
        }

        // Fetched is handled separately from the switch above, since its text depends on the
        // second enum.
        if((_updateState.ProcessState == UpdateProcessState.Fetched))
        {
          switch(_updateState.UpdateState)
          {
            case UpdateState.NoChange:
            case UpdateState.AlreadyDelivered:
              stb.Append("Up to date.");
              break;

            case UpdateState.UpdateAvailable:
              stb.Append("Version ");
              stb.Append(_updateState.NewVersion);
              stb.Append(" is available.");
              break;

            case UpdateState.UpdateDelivered:
              stb.Append("Version ");
              stb.Append(_updateState.NewVersion);
              stb.Append(" is downloaded.");
              break;
          }
        }
      }

      // The text is empty when the state is null, or when neither switch has a case for the
      // current values, so "None." is shown then.
      if(stb.Length == 0)
      {
        stb.Append("None.");
      }


      return stb.ToString();
    }
    #endregion
  }
}
