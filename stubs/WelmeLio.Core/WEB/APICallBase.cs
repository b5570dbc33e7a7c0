// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using WelmeLio.Core.WEB.Direct.API.Excpetions;
using WelmeLio.Core.WEB.Direct.API.Interface;
using WelmeLio.Core.WEB.ProxyManager.Model;

namespace WelmeLio.Core.WEB.Direct.API.Interface
{
    /// <summary>
    /// Reads error answers for a caller; none here: errors are thrown.
    /// </summary>
    public interface IAPIErrorProcessor
    {
    }
}

namespace WelmeLio.Core.WEB.Direct.API.Excpetions
{
    public class APIBaseException : Exception
    {
        public APIBaseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The server answered with a status other than 2xx.
    /// </summary>
    public class APIResponseException : APIBaseException
    {
        public APIResponseException(HttpStatusCode statusCode, string response)
            : base("The server answered " + (int)statusCode + " " + statusCode, null)
        {
            StatusCode = statusCode;
            Response = response;
        }

        public HttpStatusCode StatusCode { get; }

        public string Response { get; }
    }

    /// <summary>
    /// The request did not get an answer (connection, proxy, time-out or abort).
    /// </summary>
    public class APITransportException : APIBaseException
    {
        public APITransportException(Exception innerException) : base(innerException.Message, innerException)
        {
        }
    }
}

namespace WelmeLio.Core.WEB.Direct.API
{
    /// <summary>
    /// Calls an HTTP API with text in and out, through the proxy it is given.
    /// </summary>
    public abstract class APICallBase
    {
        private static readonly ConcurrentDictionary<string, HttpClient> Clients = new ConcurrentDictionary<string, HttpClient>();

        private readonly TimeSpan _timeout;
        private readonly CancellationTokenSource _abort = new CancellationTokenSource();

        protected APICallBase(int timeoutSeconds, IAPIErrorProcessor errorProcessor)
        {
            _timeout = TimeSpan.FromSeconds(timeoutSeconds);
        }

        /// <summary>
        /// a page request goes with a browser's user agent
        /// </summary>
        public virtual bool IsPageRequest => false;

        protected virtual string RequestContentType => "text/plain";

        protected virtual string AcceptContentType => "*/*";

        public Dictionary<string, string> AdditionalHeaders { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public ProxyConfig ProxyLocation { get; set; }

        public void Abort()
        {
            _abort.Cancel();
        }

        /// <summary>
        /// sends the request (a body when writeRequest is given) and hands the answer to readResponse;
        /// throws APIResponseException on a non-2xx answer, APITransportException when there is no answer
        /// </summary>
        protected void ExecuteText(string verb, string url, Action<TextWriter> writeRequest, Action<TextReader> readResponse,
            IAPIErrorProcessor errorProcessor)
        {
            using (CancellationTokenSource cancel = CancellationTokenSource.CreateLinkedTokenSource(_abort.Token))
            using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(verb), url))
            {
                cancel.CancelAfter(_timeout);

                if (writeRequest != null)
                {
                    StringWriter body = new StringWriter();
                    writeRequest(body);
                    request.Content = new StringContent(body.ToString(), Encoding.UTF8, RequestContentType);
                }

                request.Headers.TryAddWithoutValidation("Accept", AcceptContentType);
                if (IsPageRequest)
                    request.Headers.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (compatible; DataPlus)");
                foreach (KeyValuePair<string, string> header in AdditionalHeaders)
                {
                    request.Headers.Remove(header.Key);
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                    {
                        request.Content.Headers.Remove(header.Key);
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }

                try
                {
                    using (HttpResponseMessage response = GetClient(ProxyLocation)
                        .SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token).GetAwaiter().GetResult())
                    using (Stream stream = response.Content.ReadAsStream(cancel.Token))
                    using (StreamReader reader = new StreamReader(stream, ResponseEncoding(response), true))
                    {
                        if (!response.IsSuccessStatusCode)
                            throw new APIResponseException(response.StatusCode, reader.ReadToEnd());

                        readResponse(reader);
                    }
                }
                catch (HttpRequestException ex)
                {
                    throw new APITransportException(ex);
                }
                catch (OperationCanceledException ex)
                {
                    throw new APITransportException(ex);
                }
                catch (IOException ex)
                {
                    throw new APITransportException(ex);
                }
            }
        }

        private static Encoding ResponseEncoding(HttpResponseMessage response)
        {
            try
            {
                string charset = response.Content.Headers.ContentType?.CharSet?.Trim('"');
                return string.IsNullOrEmpty(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset);
            }
            catch (ArgumentException)
            {
                return Encoding.UTF8;
            }
        }

        /// <summary>
        /// one client per proxy (and one for direct requests), kept for the life of the process
        /// </summary>
        private static HttpClient GetClient(ProxyConfig proxy)
        {
            string key = proxy == null
                ? string.Empty
                : string.Join("\n", proxy.Host, proxy.Port, proxy.BypassLocal, proxy.UserName, proxy.Password);

            return Clients.GetOrAdd(key, _ =>
            {
                SocketsHttpHandler handler = new SocketsHttpHandler
                {
                    UseProxy = proxy != null,
                    AutomaticDecompression = DecompressionMethods.All,
                    PooledConnectionLifetime = TimeSpan.FromMinutes(2)
                };
                if (proxy != null)
                {
                    handler.Proxy = new WebProxy(proxy.Host, proxy.Port)
                    {
                        BypassProxyOnLocal = proxy.BypassLocal,
                        Credentials = string.IsNullOrEmpty(proxy.UserName) ? null : new NetworkCredential(proxy.UserName, proxy.Password)
                    };
                }
                return new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
            });
        }
    }
}
