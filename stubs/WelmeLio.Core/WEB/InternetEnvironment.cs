// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Net;
using System.Net.Http;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Settings;
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WEB.ProxyManager.Interface;
using WelmeLio.Core.WEB.ProxyManager.Model;

namespace WelmeLio.Core.WEB
{
    /// <summary>
    /// The network settings of the stand-in: the system proxy of the "Proxy/*" application settings, and a check that
    /// requests the address in "Network/CheckAddress" through it.
    /// </summary>
    public class InternetEnvironmentService : IInternetEnvironmentService
    {
        private readonly IAppFacilitiesService _facilities;

        public InternetEnvironmentService(IAppFacilitiesService facilities)
        {
            _facilities = facilities;
        }

        public ProxyConfig ProxyConfig
        {
            get
            {
                Setting settings = _facilities.AppSettings;
                if (!settings.GetValue("Proxy/Enabled", false))
                    return null;

                return new ProxyConfig
                {
                    DisplayName = "System",
                    Host = settings.GetValue("Proxy/Address", string.Empty),
                    Port = settings.GetValue("Proxy/Port", 8080),
                    BypassLocal = settings.GetValue("Proxy/BypassLocal", true)
                };
            }
        }

        public IProxyManager ProxyManager { get; set; }

        public bool CheckConnection(out string message)
        {
            string address = _facilities.AppSettings.GetValue("Network/CheckAddress", string.Empty);
            if (!Uri.TryCreate(address, UriKind.Absolute, out Uri uri))
            {
                message = "No address to check is set (the application setting \"Network/CheckAddress\").";
                return false;
            }

            ProxyConfig proxy = ProxyConfig;
            try
            {
                HttpClientHandler handler = new HttpClientHandler { UseProxy = proxy != null };
                if (proxy != null)
                    handler.Proxy = new WebProxy(proxy.Host, proxy.Port) { BypassProxyOnLocal = proxy.BypassLocal };

                using (HttpClient client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(15) })
                using (HttpResponseMessage response = client.GetAsync(uri).GetAwaiter().GetResult())
                {
                    message = uri.Host + " answered " + (int)response.StatusCode + " " + response.ReasonPhrase
                              + (proxy == null ? " directly." : " through the proxy " + proxy.Host + ":" + proxy.Port + ".");
                    return true;
                }
            }
            catch (Exception ex)
            {
                message = uri.Host + " could not be reached: " + ex.Message;
                return false;
            }
        }
    }
}
