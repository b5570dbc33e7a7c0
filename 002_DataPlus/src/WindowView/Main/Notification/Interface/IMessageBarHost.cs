/*
 * Declares what a message bar needs from its host: the environment, facilities, product, license
 * and DataPlus resource services, plus a call that closes the bar.
 */
using WelmeLio.ApplicationCore.Boot.Interfaces;
using DataPlus.WPFGUI.Contract;

namespace DataPlus.WPFGUI.WindowView.Main.Notification.Interface
{
    public interface IMessageBarHost
    {
        IAppEnvironmentService AppEnvironment { get; }
        IAppFacilitiesService AppFacilities { get; }
        IAppProductService AppProduct { get; }
        IAppLicenseService AppLicenses { get; }

        IDataPlusResourceService ResourceService { get; }

        void CloseMessageBar();
    }
}
