/*
 * Holds application-wide resources created on first use: a background worker pool, an operation
 * runner, proxy records, data profiles and two recent-file lists. Persistent collections are
 * loaded from the environment or user settings when first read, and their change handlers then
 * save the whole collection back at once. Proxy edits and RefreshSettings clear the internet
 * service's proxy manager, and CheckProxyManager builds a new one from the current records when
 * none is set. StartApplication fills the tool default values from settings.
 */
using System.Collections.Specialized;
using WelmeLio.Core.WPFGUI.Common;
using DataPlus.Engine;
using DataApp.Shared.Engine.FormatList;
using DataPlus.WPFGUI.Contract;
using DataPlus.WPFGUI.Model;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.SettingsSpecialised;
using DataPlus.Engine.ProxyEngine;
using DataPlus.Engine.AsyncOperations.OperationExecution;
using DataPlus.Engine.Helper;
using DataApp.Shared.Engine.Helper;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WEB.ProxyManager.Helper;

namespace DataPlus.WPFGUI.Services;
/* Type Safe shortcut to accessing resources
 */
public class DataPlusResourceService : IDataPlusResourceService
{
    private ProxyRecordCollection?   _proxyConfig;
    private DataProfileCollection?   _dataProfiles;
    private MRUFileCollection?       _mruFilesLocation;
    private MRUFileCollection?       _mruFilesDocument;
    private Background?              _backgroundProcessor;
    private OperationExecuteManager? _operationExecuter;

    /// <summary>
    /// One instance for the service's life; RefreshDefaultValues overwrites its fields in place, so
    /// holders of DefaultValues see new values.
    /// </summary>
    private readonly ToolDefaultValues _defaultValues = new ToolDefaultValues();
    /// <summary>
    /// Settings names for the two recent-file lists; the location list and the document list are
    /// stored separately.
    /// </summary>
    private const    string            MRU_LOCATION_SETTING_NAME = "MRUListLocation";
    private const    string            MRU_JOB_SETTING_NAME      = "MRUListJob";

    public Background SharedProcessor
    {
        get
        {
            if (_backgroundProcessor == null)
            {
                // Uses at least four workers: 2 processors give 4, 8 processors give 8.
                int intProcessors = Math.Max(4, Environment.ProcessorCount);
                _backgroundProcessor = Background.CreatePrivate(System.Threading.ThreadPriority.Highest,
                                                                intProcessors);
            }

            return _backgroundProcessor;
        }
    }

    public OperationExecuteManager OperationProcessor
    {
        get
        {
            // The runner is created on first read and kept for the service's life.
            if (_operationExecuter == null)
                _operationExecuter = new();

            return _operationExecuter;
        }

    }

    public ProxyRecordCollection ProxyConfig
    {
        get
        {
            if (_proxyConfig == null)
            {
                IAppEnvironmentService serEnvironment           = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();

                // Loaded before the handler is attached, so any change raised during loading is
                // not saved back.
                _proxyConfig = ProxyConfigHelperLocal.LoadProxies(serEnvironment);

                _proxyConfig.CollectionChanged += _proxyConfig_CollectionChanged;
            }

            return _proxyConfig;
        }
    }

    public DataProfileCollection DataProfiles
    {
        get
        {
            if (_dataProfiles == null)
            {
                IAppEnvironmentService serEnvironment = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();

                // Same load-then-subscribe order as ProxyConfig; every later change saves all
                // profiles.
                _dataProfiles = DataProfileHelperLocal.LoadProfiles(serEnvironment);

                _dataProfiles.CollectionChanged += _dataProfiles_CollectionChanged;
            }

            return _dataProfiles;
        }
    }

    public ToolDefaultValues DefaultValues => _defaultValues;

    public MRUFileCollection MRUFilesLocation
    {
        get
        {
            if (_mruFilesLocation == null)
            {
                IAppFacilitiesService serFacilities = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();

                // Capacity comes from File/MaxRecentFiles, 10 when unset; the same key sizes both
                // recent-file lists.
                int             intMaxMRU     = serFacilities.UserSettings.GetValue("File/MaxRecentFiles", 10);

                _mruFilesLocation           = new MRUFileCollection(intMaxMRU);

                // Read from user settings before subscribing, so filling the list does not write
                // it straight back.
                General.FileListRead(serFacilities.UserSettings, MRU_LOCATION_SETTING_NAME, _mruFilesLocation);
                _mruFilesLocation.CollectionChanged += _mruFilesLocation_CollectionChanged;                
            }

            return _mruFilesLocation;
        }
    }

    public MRUFileCollection MRUFilesDocument
    {
        get
        {
            if (_mruFilesDocument == null)
            {
                IAppFacilitiesService serFacilities = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();

                int             intMaxMRU     = serFacilities.UserSettings.GetValue("File/MaxRecentFiles", 10);

                _mruFilesDocument           = new MRUFileCollection(intMaxMRU);

                // Uses its own settings name, so document entries never mix with location entries.
                General.FileListRead(serFacilities.UserSettings, MRU_JOB_SETTING_NAME, _mruFilesDocument);
                _mruFilesDocument.CollectionChanged += _mruFilesDocument_CollectionChanged;                
            }

            return _mruFilesDocument;
        }
    }
    #region ServiceCalls

    public void RefreshSettings()
    {
        IAppFacilitiesService serFacilities = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();

        // Cache the settings values
        _ = serFacilities.UserSettings.GetValue("File/MaxRecentFiles", 10);

        // The system proxy ("Proxy/*") may have changed: the next run makes its proxy manager again
        IInternetEnvironmentService serInternetProxy = ZoneApplication.Current.Services.Locate<IInternetEnvironmentService>();
        // Without an internet service there is no manager to clear.
        if (serInternetProxy != null)
            serInternetProxy.ProxyManager = null;
    }

    /// <summary>
    /// No work is needed at initialisation or close.
    /// </summary>
    void IScopeApplication.InitialiseApplication()
    {
    }

    void IScopeApplication.StartApplication()
    {
        // Fills DefaultValues from settings as the application starts.
        RefreshDefaultValues();
    }

    void IScopeApplication.CloseApplication(Exception? expError)
    {
    }

    /// <summary>
    /// Encoding, separators and the extra-line flag come from application settings, while
    /// MaxCellSize comes from user settings with 128 when unset.
    /// </summary>
    public void RefreshDefaultValues()
    {
        IAppFacilitiesService serFacilities = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();

        _defaultValues.Encoding      = serFacilities.AppSettings.GetValue("Defaults/Encoding", WelmeLio.Core.Text.TextFile.TextFileEncoding.EncodingSupported.Unicode);
        // The stored key is spelled "CellSeperator"; renaming it would stop existing saved values
        // being found.
        _defaultValues.CellSeparator = serFacilities.AppSettings.GetValue("Defaults/CellSeperator", WelmeLio.Core.Text.Extensions.LineBreak.Format.CRLF);
        _defaultValues.LineSeparator = serFacilities.AppSettings.GetValue("Defaults/LineSeperator", WelmeLio.Core.Text.Extensions.LineBreak.Format.CRLF);
        _defaultValues.AppendExtraLine = serFacilities.AppSettings.GetValue("Defaults/AppendExtraLine", false);
        _defaultValues.MaxCellSize = serFacilities.UserSettings.GetValue("File/MaxCellSize", 128);
    }

    public void CheckProxyManager()
    {
        var serInternetSettings = ZoneApplication.Current.Services.Locate<IInternetEnvironmentService>();
        if (serInternetSettings != null)
        {
            // Builds a manager only when none is set, so clearing it elsewhere is what forces a
            // rebuild; reading ProxyConfig here may load the proxy records for the first time.
            if (serInternetSettings.ProxyManager == null)
                serInternetSettings.ProxyManager = ProxyManagerFactory.CreateManager(ProxyConfig, serInternetSettings.ProxyConfig);
        }
    }

    private void _proxyConfig_CollectionChanged(WelmeLio.Core.Collections.Interfaces.IObservableCollectionIndexed<ProxyRecord> sender, CollectionChangeEventIndexedEventArgs<ProxyRecord> args)
    {
        var serEnvironment   = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();
        var serInternetProxy = ZoneApplication.Current.Services.Locate<IInternetEnvironmentService>();

        // Saves the full record set on every collection change, then drops the proxy manager so
        // the next CheckProxyManager rebuilds it from the edited records.
        ProxyConfigHelperLocal.SaveProxies(serEnvironment, _proxyConfig!);

        if (serInternetProxy != null)
            serInternetProxy.ProxyManager = null;
    }
    
    private void _dataProfiles_CollectionChanged(WelmeLio.Core.Collections.Interfaces.IObservableCollectionIndexed<DataApp.Shared.Engine.FormatList.DataProfile> sender, CollectionChangeEventIndexedEventArgs<DataApp.Shared.Engine.FormatList.DataProfile> args)
    {
        var serEnvironment   = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();

        // Saves every profile on each collection change.
        DataProfileHelperLocal.SaveProfiles(serEnvironment, _dataProfiles!);
    }
    
    private void _mruFilesLocation_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs eAction)
    {
        IAppFacilitiesService serFacilities = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();

        // Rewrites the whole location list to user settings on each change.
        General.FileListWrite(serFacilities.UserSettings, MRU_LOCATION_SETTING_NAME, "MRU", _mruFilesLocation!);
    }
    
    private void _mruFilesDocument_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs eAction)
    {
        IAppFacilitiesService serFacilities = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();

        // Same as the location handler but under the job list's settings name.
        General.FileListWrite(serFacilities.UserSettings, MRU_JOB_SETTING_NAME, "MRU", _mruFilesDocument!);
    }
    #endregion
}
