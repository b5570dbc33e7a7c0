/*
 * Serves a local HTTP API for the tests. An accept loop hands each request to its own task. That
 * task records the request in Requests and works out an id from the query or the body. It then
 * builds the reply for the path, replaces it with a 500 for id "fail", waits for an optional
 * delay, and writes the reply. Tests read Requests while answers are still being written, and
 * disposing the server ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DataPlus.Tests.DataPlusEngine.Support
{
    /// <summary>
    /// A request as the API server received it.
    /// </summary>
    public class ApiRequest
    {
        public string Method { get; set; }

        public string PathAndQuery { get; set; }

        /// <summary>
        /// A copy of the request headers, so the recorded values stay readable after the response
        /// is closed.
        /// </summary>
        public NameValueCollection Headers { get; set; }

        public string Body { get; set; }
    }

    /// <summary>
    /// A local HTTP API on 127.0.0.1 (free port) answering JSON (/json), XML (/xml) and HTML (/html) computed from
    /// the id in the query or in the posted JSON/XML body; id "fail" gets a 500, "?delay=ms" answers late.
    /// </summary>
    public sealed class ApiServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public ApiServer()
        {
            // The port comes from FreePort. The listener prefix is the base URL that tests build
            // their request URLs from.
            BaseUrl = "http://127.0.0.1:" + FreePort() + "/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            // The accept loop runs on the thread pool, so the constructor returns once the
            // listener has started.
            Task.Run(Loop);
        }

        public string BaseUrl { get; }

        /// <summary>
        /// A concurrent queue, because many Answer tasks enqueue at the same time while tests read
        /// from it.
        /// </summary>
        public ConcurrentQueue<ApiRequest> Requests { get; } = new ConcurrentQueue<ApiRequest>();

        public static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port. The probe is stopped right away so
            // the listener can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Closing the listener makes the pending GetContextAsync throw, which ends Loop.
        /// </summary>
        public void Dispose() => _listener.Close();

        private async Task Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // When the listener is closed this throws, and the loop returns instead of
                    // failing.
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                // Each request is answered on its own task, so a delayed answer does not hold up
                // others.
                _ = Task.Run(() => Answer(context));
            }
        }

        private async Task Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            // The body is read in full before the request is recorded, so Body holds it for POST
            // tests.
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            Requests.Enqueue(new ApiRequest { Method = request.HttpMethod, PathAndQuery = request.Url.PathAndQuery, Headers = new NameValueCollection(request.Headers), Body = body });

            // The query id wins. Otherwise a body starting with "{" is read as JSON and one
            // starting with "<" as XML. If neither gives an id, it is "". For example, POST
            // {"id":"x"} to /json answers "Name x".
            string id = request.QueryString["id"]
                ?? (body.StartsWith("{") ? (string)JObject.Parse(body)["id"] : body.StartsWith("<") ? XDocument.Parse(body).Root.Element("id")?.Value : null) ?? "";
            int status = 200;
            string type = "text/plain";
            string text;
            switch (request.Url.AbsolutePath)
            {
                case "/json":
                    type = "application/json";
                    // The JSON carries a nested object and an array, so callers can map paths such
                    // as "nested.city".
                    text = JsonConvert.SerializeObject(new { id, name = "Name " + id, score = 1.50m, active = true, nested = new { city = "City " + id }, tags = new[] { "a", "b" } });
                    break;
                case "/xml":
                    type = "text/xml";
                    // The id is escaped so any text stays well-formed XML.
                    text = "<result><id>" + SecurityElement.Escape(id) + "</id><name>Name " + SecurityElement.Escape(id) + "</name></result>";
                    break;
                case "/html":
                    type = "text/html";
                    text = Page(id);
                    break;
                default:
                    status = 404;
                    text = "No API at " + request.Url.AbsolutePath;
                    break;
            }
            // "fail" overrides every route, even an unknown path that would otherwise get a 404.
            if (id == "fail")
            {
                status = 500;
                type = "text/plain";
                text = "The server failed for " + id;
            }
            // The wait comes after the reply is built and before it is sent. A missing or
            // non-numeric delay means no wait.
            if (int.TryParse(request.QueryString["delay"], out int delay))
                await Task.Delay(delay);

            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = type + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            // Writing fails if the client has already disconnected. The error is swallowed so it
            // does not surface from the task.
            try
            {
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
            catch (Exception)
            {
                // the caller gave up (a cancelled run)
            }
        }

        /// <summary>
        /// The page mixes cases the extractor must handle: a description with a double space and an
        /// entity, two tag metas, and a relative og:url. Its body has a script, a relative link, a
        /// "#top" anchor and a mailto link, all varied by id.
        /// </summary>
        private static string Page(string id) =>
            "<!DOCTYPE html><html><head><title>Page " + id + "</title>" +
            "<meta name=\"description\" content=\"About  &amp; " + id + "\"><meta name=\"keywords\" content=\"k1, k2\">" +
            "<meta property=\"article:tag\" content=\"red\"><meta property=\"article:tag\" content=\"blue\">" +
            "<meta property=\"og:url\" content=\"/pages/" + id + "\"></head>" +
            "<body><h1>Heading " + id + "</h1><p>Text   of " + id + ".</p><script>var hidden = 1;</script>" +
            "<a href=\"/next/" + id + "\">next</a> <a href=\"#top\">top</a> <a href=\"mailto:info@" + id + ".test\">mail</a></body></html>";
    }
}
