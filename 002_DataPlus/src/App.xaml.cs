/*
 * Starts the WPF application by registering its services in the zone application's service
 * container and wiring the mediator's message handlers. It then initialises three scope services
 * and asks the licence service for a licence; a refusal shows the reason and ends the program with
 * exit code 1. With a licence, it starts those services, applies the theme and shows the main
 * window. On exit the same services are closed in reverse order. A focus handler also selects a
 * list item when one of its inner controls gains keyboard focus.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DataPlus.WPFGUI.Contract;
using DataPlus.WPFGUI.Services;
using DataPlus.WPFGUI.ViewModel.Main;
using DataPlus.WPFGUI.WindowView.Main;
using WelmeLio.ApplicationCore.Boot;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.WPF.Services;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WEB;
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WPFGUI.Interfaces;
using WelmeLio.Core.WPFGUI.Messages;

namespace DataPlus.WPFGUI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Starts empty so OnExit has nothing to close if startup never reaches the point where the
        /// scope services are stored.
        /// </summary>
        private IScopeApplication[] _services = Array.Empty<IScopeApplication>();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var services = ZoneApplication.Current.Services;
            // Settings live in a DataPlus folder under the user's roaming application data folder.
            var environment = new AppEnvironmentService(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DataPlus"));
            var facilities = new AppFacilitiesService(environment);
            var resources = new DataPlusResourceService();
            var windows = new DataPlusWindowManagerService();

            services.Register<IAppEnvironmentService>(environment);
            services.Register<IAppFacilitiesService>(facilities);
            services.Register<IAppLicenseService>(new AppLicenseService());
            services.Register<IAppUpdateService>(new AppUpdateService());
            services.Register<IViewManagerService>(new ViewManagerService());
            services.Register<IInternetEnvironmentService>(new InternetEnvironmentService(facilities));
            services.Register<IAppVisualService>(new DataPlusAppVisualService());
            services.Register<IAppProductService>(new AppProductDataPlusService());
            services.Register<IDataPlusResourceService>(resources);
            services.Register<IDataPlusWindowManagerService>(windows);
            MessageHandlers.RegisterTo(ZoneApplication.Current.Mediator);

            // Facilities, resources and windows are initialised and started in this order; OnExit
            // closes them in the opposite order.
            _services = new IScopeApplication[] { facilities, resources, windows };
            foreach (var service in _services)
                service.InitialiseApplication();

            // The product needs a licence before its window opens
            var product = services.Locate<IAppProductService>();
            if (!services.Locate<IAppLicenseService>().RequestLicense(product.ProductCode, product.LicenseRolesRequired, out var message))
            {
                MessageBox.Show(message, product.ProductName, MessageBoxButton.OK, MessageBoxImage.Stop);
                // Exit code 1 marks a refused licence; returning stops the window from being
                // built. OnExit still closes the services, which were initialised but never
                // started.
                Shutdown(1);
                return;
            }

            foreach (var service in _services)
                service.StartApplication();
            // The theme is applied after the services start and before the first window exists.
            services.Locate<IAppVisualService>().ApplyCurrentTheme();

            var window = new WindowMain();
            MainWindow = window;
            services.Locate<IViewManagerService>().ShowView(window, new WindowMainModel(), false);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Enumerable.Reverse yields a reversed sequence and leaves the stored array in its
            // original order.
            foreach (var service in Enumerable.Reverse(_services))
                service.CloseApplication(null);

            base.OnExit(e);
        }

        private void SelectableItem_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var item = (ListBoxItem)sender;
            // Runs only when focus lands on a control inside the item, not on the item itself. The
            // item's data becomes the owning ListBox's selection, so a click into a text box
            // selects its row.
            if (e.OriginalSource != item && !item.IsSelected)
                ((ListBox)ItemsControl.ItemsControlFromItemContainer(item)).SelectedItem = item.DataContext;
        }
    }
}
