// Stand-in for the WelmeLio.ApplicationCore library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Constant;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Model;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Settings;
using WelmeLio.Core.WPFGUI.Interfaces;

namespace WelmeLio.ApplicationCore.WPF.Interfaces
{
    /// <summary>
    /// The look of the application.
    /// </summary>
    public interface IAppVisualService
    {
        void ApplyCurrentTheme();
    }

    /// <summary>
    /// Checks for new versions of the application.
    /// </summary>
    public interface IAppUpdateService
    {
        DateTime LastStateChange { get; }

        UpdateShareStateModel UpdateState { get; }

        /// <summary>
        /// checks now and shows the result
        /// </summary>
        void ShowDialog();

        /// <summary>
        /// forgets the last check and its result
        /// </summary>
        void ResetUpdates();
    }
}

namespace WelmeLio.ApplicationCore.WPF.UpdateManagment.Constant
{
    public enum UpdateProcessState
    {
        Fetching,
        Failed,
        Fetched
    }

    public enum UpdateState
    {
        NoChange,
        AlreadyDelivered,
        UpdateAvailable,
        UpdateDelivered
    }
}

namespace WelmeLio.ApplicationCore.WPF.UpdateManagment.Model
{
    /// <summary>
    /// Where a check for updates stands.
    /// </summary>
    public class UpdateShareStateModel
    {
        public UpdateProcessState ProcessState { get; set; }

        public UpdateState UpdateState { get; set; }

        public string ErrorMessage { get; set; }

        public string NewVersion { get; set; }
    }
}

namespace WelmeLio.ApplicationCore.WPF.Services
{
    /// <summary>
    /// The update service of the stand-in: it keeps the "Application/Updates/*" settings, but there is no update
    /// server here, so every check fails and says so.
    /// </summary>
    public class AppUpdateService : IAppUpdateService
    {
        public DateTime LastStateChange { get; private set; } = DateTime.Now;

        public UpdateShareStateModel UpdateState { get; private set; }

        public void ShowDialog()
        {
            Setting settings = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>().AppSettings;
            if (!settings.GetValue("Application/Updates/Enabled", true))
            {
                MessageBox.Show("Checking for updates is turned off in the options.", "Check Version");
                return;
            }

            settings["Application/Updates/LastCheck"] = DateTime.Now;
            UpdateState = new UpdateShareStateModel
            {
                ProcessState = UpdateProcessState.Failed,
                ErrorMessage = "No update server can be reached."
            };
            LastStateChange = DateTime.Now;

            MessageBox.Show("Version " + Application.ResourceAssembly?.GetName().Version + ". " + UpdateState.ErrorMessage, "Check Version");
        }

        public void ResetUpdates()
        {
            ZoneApplication.Current.Services.Locate<IAppFacilitiesService>().AppSettings["Application/Updates/LastCheck"] = null;
            UpdateState = null;
            LastStateChange = DateTime.Now;
        }
    }

    /// <summary>
    /// The view manager of the stand-in: the open windows and their view models.
    /// </summary>
    public class ViewManagerService : IViewManagerService
    {
        private readonly List<Window> _views = new List<Window>();

        public int ChangeCount { get; private set; }

        public IEnumerable<T> IterateViewModels<T>()
        {
            return _views.Select(view => view.DataContext).OfType<T>().ToList();
        }

        public bool? ShowView(Window view, object viewModel, bool modal)
        {
            view.DataContext = viewModel;
            view.Closed += View_Closed;
            _views.Add(view);
            ChangeCount++;

            if (!modal)
            {
                view.Show();
                return null;
            }

            if (Application.Current?.MainWindow != null && !ReferenceEquals(Application.Current.MainWindow, view))
                view.Owner = Application.Current.MainWindow;
            return view.ShowDialog();
        }

        public void CloseView<T>(object owner, T viewModel)
        {
            foreach (Window view in _views.Where(view => Equals(view.DataContext, viewModel)).ToList())
                view.Close();
        }

        private void View_Closed(object sender, EventArgs e)
        {
            Window view = (Window)sender;
            view.Closed -= View_Closed;
            _views.Remove(view);
            ChangeCount++;
        }
    }
}

namespace WelmeLio.Core.WPFGUI.Interfaces
{
    /// <summary>
    /// Shows windows for view models and keeps track of them.
    /// </summary>
    public interface IViewManagerService
    {
        /// <summary>
        /// changes with every window opened or closed
        /// </summary>
        int ChangeCount { get; }

        IEnumerable<T> IterateViewModels<T>();

        /// <summary>
        /// shows the window over the view model; a modal window returns its dialog result when it closes
        /// </summary>
        bool? ShowView(Window view, object viewModel, bool modal);

        void CloseView<T>(object owner, T viewModel);
    }
}

namespace WelmeLio.ApplicationCore.WPF.Banner.Interfaces
{
    /// <summary>
    /// Marks a window that shows the application's banner.
    /// </summary>
    public interface IBannerWindow
    {
    }
}

namespace WelmeLio.ApplicationCore.WPF.SettingsSpecialised
{
    /// <summary>
    /// A window's place and size, kept in settings.
    /// </summary>
    public class WindowPosition
    {
        private readonly Setting _setting;

        public WindowPosition(Setting setting)
        {
            _setting = setting;
        }

        public void SettingsToWindow(Window window, double width, double height)
        {
            window.Width = _setting.GetValue("Width", width);
            window.Height = _setting.GetValue("Height", height);

            double left = _setting.GetValue("Left", double.NaN);
            double top = _setting.GetValue("Top", double.NaN);
            if (!double.IsNaN(left) && !double.IsNaN(top))
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = left;
                window.Top = top;
            }

            if (_setting.GetValue("Maximized", false))
                window.WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// the window's normal place and size; a closed window has no restore bounds (they are empty), and then Left,
        /// Top, Width and Height, which WPF leaves at the normal place while the window is maximized, are taken
        /// </summary>
        public void WindowToSettings(Window window)
        {
            Rect bounds = window.RestoreBounds;
            if (window.WindowState == WindowState.Normal || bounds.IsEmpty)
                bounds = new Rect(window.Left, window.Top, window.Width, window.Height);

            _setting["Left"] = bounds.Left;
            _setting["Top"] = bounds.Top;
            _setting["Width"] = bounds.Width;
            _setting["Height"] = bounds.Height;
            _setting["Maximized"] = window.WindowState == WindowState.Maximized;
        }
    }
}

namespace WelmeLio.ApplicationCore.WPF.Helper
{
    public static class TitleHelper
    {
        /// <summary>
        /// the title, marked when something changed
        /// </summary>
        public static string MakeWindowTitle(string title, bool? changed)
        {
            return changed == true ? title + " *" : title;
        }
    }
}
