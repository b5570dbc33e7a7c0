// Stand-in for the WelmeLio.ApplicationCore library, which is not available: only the members this project calls.
using System;
using System.IO;
using System.Reflection;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Settings;

namespace WelmeLio.ApplicationCore.Boot.Interfaces
{
    /// <summary>
    /// A part of the application that is started and closed with it.
    /// </summary>
    public interface IScopeApplication
    {
        void InitialiseApplication();

        void StartApplication();

        void CloseApplication(Exception expError);
    }

    /// <summary>
    /// The user's and the application's settings, and the last folders used.
    /// </summary>
    public interface IAppFacilitiesService
    {
        Setting UserSettings { get; }

        Setting AppSettings { get; }

        string GetLastLocation(string settingPath, Environment.SpecialFolder defaultFolder);

        void UpdateLastLocation(string settingPath, string fileName);
    }

    /// <summary>
    /// What the product is and what licence it needs.
    /// </summary>
    public interface IAppProductService
    {
        string ProductCode { get; }

        string ProductName { get; }

        string ProductURL { get; }

        string FeedbackURL { get; }

        string CompanyName { get; }

        string CompanyURL { get; }

        string LicenseRolesRequired { get; }

        string GetAboutText();
    }

    /// <summary>
    /// The licences of the user.
    /// </summary>
    public interface IAppLicenseService
    {
        /// <summary>
        /// asks the licence server for the roles of the product: true only when they are granted; the message says why not
        /// </summary>
        bool RequestLicense(string productCode, string licenseRoles, out string message);
    }
}

namespace WelmeLio.ApplicationCore.Boot.Services
{
    public enum StartupType
    {
        Free,
        AutoRenewSubscription
    }

    /// <summary>
    /// Base of a product's description; the about text's tokens are filled from it.
    /// </summary>
    public abstract class AppProductService : IAppProductService
    {
        public virtual bool AllowPortable => false;

        public virtual StartupType StartupMode => StartupType.Free;

        public abstract string ProductCode { get; }

        /// <summary>
        /// the entry program's product name
        /// </summary>
        public virtual string ProductName =>
            Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? ProductCode;

        /// <summary>
        /// the entry program's company
        /// </summary>
        public virtual string CompanyName =>
            Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? string.Empty;

        public virtual string ProductURL => string.Empty;

        public virtual string FeedbackURL => string.Empty;

        public virtual string CompanyURL => string.Empty;

        public virtual string LicenseRolesRequired => string.Empty;

        public abstract string GetAboutText();
    }

    /// <summary>
    /// The licence service of the stand-in. There is no licence server here: every request is refused.
    /// </summary>
    public class AppLicenseService : IAppLicenseService
    {
        public bool RequestLicense(string productCode, string licenseRoles, out string message)
        {
            message = "No licence server can be reached: " + productCode + " (" + licenseRoles + ") is not licensed.";
            return false;
        }
    }

    /// <summary>
    /// The settings of the stand-in: one JSON file each for the user's and the application's settings, in the user data folder.
    /// </summary>
    public class AppFacilitiesService : IAppFacilitiesService, IScopeApplication
    {
        private readonly IAppEnvironmentService _environment;

        public AppFacilitiesService(IAppEnvironmentService environment)
        {
            _environment = environment;
        }

        public Setting UserSettings { get; } = new Setting();

        public Setting AppSettings { get; } = new Setting();

        public string GetLastLocation(string settingPath, Environment.SpecialFolder defaultFolder)
        {
            string location = UserSettings.GetValue(settingPath, string.Empty);
            return Directory.Exists(location) ? location : Environment.GetFolderPath(defaultFolder);
        }

        public void UpdateLastLocation(string settingPath, string fileName)
        {
            UserSettings[settingPath] = Path.GetDirectoryName(fileName);
        }

        void IScopeApplication.InitialiseApplication()
        {
            UserSettings.Load(SettingsPath("User"));
            AppSettings.Load(SettingsPath("Application"));
        }

        void IScopeApplication.StartApplication()
        {
        }

        void IScopeApplication.CloseApplication(Exception expError)
        {
            UserSettings.Save(SettingsPath("User"));
            AppSettings.Save(SettingsPath("Application"));
        }

        private string SettingsPath(string name)
        {
            return Path.Combine(_environment.UserDataPath, "Settings." + name + ".json");
        }
    }
}

namespace WelmeLio.Core.Architecture.Interface
{
    /// <summary>
    /// A service of the application zone.
    /// </summary>
    public interface IService : IScopeApplication
    {
    }
}
