// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WEB.ProxyManager.Constant;
using WelmeLio.Core.WEB.ProxyManager.Interface;
using WelmeLio.Core.WEB.ProxyManager.Model;

namespace WelmeLio.Core.WEB.ProxyManager.Constant
{
    /// <summary>
    /// When a proxy hands over to the next: after RotationValue uses, errors or seconds.
    /// </summary>
    public enum RotationType
    {
        None,
        Usage,
        Error,
        TimeSec
    }
}

namespace WelmeLio.Core.WEB.ProxyManager.Model
{
    /// <summary>
    /// A proxy to send requests through.
    /// </summary>
    public class ProxyConfig
    {
        public string DisplayName { get; set; }

        public string Host { get; set; }

        public int Port { get; set; }

        public bool BypassLocal { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}

namespace WelmeLio.Core.WEB.ProxyManager.Interface
{
    /// <summary>
    /// A proxy entry as the proxy manager reads it.
    /// </summary>
    public interface IProxyRecord
    {
        string Name { get; }

        string Location { get; }

        int Port { get; }

        bool BypassLocal { get; }

        string UserName { get; }

        string Password { get; }

        RotationType RotationBasis { get; }

        int RotationValue { get; }

        int RetryCount { get; }

        InvertableBool IsValid { get; }
    }

    /// <summary>
    /// Hands out the proxy for each request and hears how the request went.
    /// </summary>
    public interface IProxyManager
    {
        /// <summary>
        /// the proxy for the next request (null: none); changed when it is not the one handed out last
        /// </summary>
        ProxyConfig FetchProxy(out bool changed);

        void RecordSuccess(ProxyConfig proxyConfig);

        void RecordError(ProxyConfig proxyConfig);
    }
}

namespace WelmeLio.Core.WEB.ProxyManager.Helper
{
    public static class ProxyManagerFactory
    {
        /// <summary>
        /// a manager rotating through the valid records in order; with none, it hands out the system proxy
        /// </summary>
        public static IProxyManager CreateManager(IEnumerable<IProxyRecord> proxyRecords, ProxyConfig systemProxy)
        {
            return new ProxyManagerRotating(proxyRecords?.Where(record => record.IsValid) ?? Enumerable.Empty<IProxyRecord>(), systemProxy);
        }
    }

    /// <summary>
    /// Keeps a proxy until its rotation basis is spent (RotationValue uses, errors or seconds) or until it has failed
    /// more than RetryCount times in a row (when RetryCount is set), then moves to the next, wrapping round.
    /// </summary>
    internal class ProxyManagerRotating : IProxyManager
    {
        private readonly object _objLock = new object();
        private readonly List<(IProxyRecord Record, ProxyConfig Config)> _proxies;
        private readonly ProxyConfig _systemProxy;
        private int _current;
        private int _uses;
        private int _errors;
        private int _consecutiveErrors;
        private DateTime _since = DateTime.UtcNow;
        private ProxyConfig _lastHandedOut;

        internal ProxyManagerRotating(IEnumerable<IProxyRecord> proxyRecords, ProxyConfig systemProxy)
        {
            _proxies = proxyRecords.Select(record => (record, CreateConfig(record))).ToList();
            _systemProxy = systemProxy;
        }

        public ProxyConfig FetchProxy(out bool changed)
        {
            lock (_objLock)
            {
                ProxyConfig proxyConfig = _systemProxy;
                if (_proxies.Count > 0)
                {
                    if (IsSpent(_proxies[_current].Record))
                    {
                        _current = (_current + 1) % _proxies.Count;
                        _uses = _errors = _consecutiveErrors = 0;
                        _since = DateTime.UtcNow;
                    }
                    _uses++;
                    proxyConfig = _proxies[_current].Config;
                }

                changed = proxyConfig != null && proxyConfig != _lastHandedOut;
                _lastHandedOut = proxyConfig;
                return proxyConfig;
            }
        }

        public void RecordSuccess(ProxyConfig proxyConfig)
        {
            lock (_objLock)
            {
                if (IsCurrent(proxyConfig))
                    _consecutiveErrors = 0;
            }
        }

        public void RecordError(ProxyConfig proxyConfig)
        {
            lock (_objLock)
            {
                if (IsCurrent(proxyConfig))
                {
                    _errors++;
                    _consecutiveErrors++;
                }
            }
        }

        private bool IsCurrent(ProxyConfig proxyConfig)
        {
            return proxyConfig != null && _proxies.Count > 0 && _proxies[_current].Config == proxyConfig;
        }

        private bool IsSpent(IProxyRecord record)
        {
            if (record.RetryCount > 0 && _consecutiveErrors > record.RetryCount)
                return true;

            if (record.RotationValue <= 0)
                return false;

            switch (record.RotationBasis)
            {
                case RotationType.Usage:
                    return _uses >= record.RotationValue;
                case RotationType.Error:
                    return _errors >= record.RotationValue;
                case RotationType.TimeSec:
                    return (DateTime.UtcNow - _since).TotalSeconds >= record.RotationValue;
                default:
                    return false;
            }
        }

        private static ProxyConfig CreateConfig(IProxyRecord record)
        {
            StringBuilder displayName = new StringBuilder();
            if (!string.IsNullOrEmpty(record.Name))
                displayName.Append(record.Name).Append(" [");
            displayName.Append(record.Location).Append(':').Append(record.Port);
            if (!string.IsNullOrEmpty(record.Name))
                displayName.Append(']');

            return new ProxyConfig
            {
                DisplayName = displayName.ToString(),
                Host = record.Location,
                Port = record.Port,
                BypassLocal = record.BypassLocal,
                UserName = record.UserName,
                Password = record.Password
            };
        }
    }
}

namespace WelmeLio.Core.WEB.Interface
{
    /// <summary>
    /// The program's network settings: the system proxy and the proxy manager of the runs.
    /// </summary>
    public interface IInternetEnvironmentService
    {
        ProxyConfig ProxyConfig { get; }

        IProxyManager ProxyManager { get; set; }

        /// <summary>
        /// tries the network with the program's settings: true when it answered; the message says how it went
        /// </summary>
        bool CheckConnection(out string message);
    }
}

namespace WelmeLio.Core.WEBEngine.Helper
{
    public static class ConfigurationHelper
    {
        private static int _initialised;

        /// <summary>
        /// process-wide HTTP set-up, done once: the code-page encodings that responses may be sent in
        /// </summary>
        public static void InitInternet()
        {
            if (System.Threading.Interlocked.Exchange(ref _initialised, 1) == 0)
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }
    }
}
