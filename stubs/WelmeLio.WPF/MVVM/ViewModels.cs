// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.ComponentModel;
using System.Windows;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.Settings;

namespace WelmeLio.Core.MVVM.ViewModel
{
    /// <summary>
    /// Base of the view models: notifying and disposable.
    /// </summary>
    public class BaseViewModel : NotificationObject, IDisposable
    {
        private bool _disposed;

        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            DisposeObject();
            GC.SuppressFinalize(this);
        }

        protected virtual void DisposeObject()
        {
        }
    }
}

namespace WelmeLio.ApplicationCore.WPF.ViewModel
{
    /// <summary>
    /// A view model of a part of a window: it lives in a zone and keeps its view settings under its type's name.
    /// </summary>
    public class BaseComponentViewModel : BaseViewModel
    {
        private Setting _viewSettings;

        public BaseComponentViewModel(ZoneBase zone)
        {
            Zone = zone;
        }

        public ZoneBase Zone { get; }

        public IAppEnvironmentService AppEnvironment => ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();

        public Setting ViewSettings =>
            _viewSettings ??= ZoneApplication.Current.Services.Locate<IAppFacilitiesService>().UserSettings.AddPath("View/" + GetType().Name);

        /// <summary>
        /// true in a designer, where no services are started
        /// </summary>
        protected bool InDesignMode()
        {
            return DesignerProperties.GetIsInDesignMode(new DependencyObject());
        }
    }

    /// <summary>
    /// A window's view model: the application's facilities and the window's view settings.
    /// </summary>
    public class BaseWindowViewModel : BaseViewModel
    {
        private Setting _viewSettings;

        public IAppFacilitiesService AppFacilities => ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();

        public Setting ViewSettings => _viewSettings ??= AppFacilities.UserSettings.AddPath("View/" + GetType().Name);
    }
}
