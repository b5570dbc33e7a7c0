/*
 * Performs a single HTTP request built from templates and query values, and reports both the
 * request it sent and the response it got. Execute looks up the optional internet environment to
 * get a proxy, creates a token processor and a dialect player, and initialises the player. It
 * resolves the URL with URL-encoded values and, for POST only, the payload with the player's
 * content encoder. It then calls the endpoint, extracts paths from the raw response and formats
 * the payload. API response errors produce their status code and body. Transport errors produce
 * the inner exception text and no status. The player is finalised in every case.
 */
using DataPlus.Engine.DataEnhancement.EndPoint;
using DataPlus.Engine.DataEnhancement.Constant;
using DataPlus.Engine.DataEnhancement.Helper;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Text.Serialisation.Scripting;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Direct.API.Excpetions;
using WelmeLio.Core.WEB.Interface;
using System.Collections.Generic;
using System.Net;
using System.IO;
using WelmeLio.Core.WEB.ProxyManager.Model;
using DataPlus.Engine.DataEnhancement.Contract;
using System;

namespace DataPlus.Engine.DataEnhancement.Actions
{
    public class FetchSingleActionParams
    {
        public string RequestVerb { get; set; }
        public string RequestUrlTemplate { get; set; }
        public IDictionary<string, string> RequestHeaders { get; set; }
        public string RequestPayloadTemplate { get; set; }
        public Dialect ExchangeDialect { get; set; }
        /// <summary>
        /// The token source for both the URL template and the payload template.
        /// </summary>
        public IDictionary<string, string> QueryValues { get; set; }
    }

    public class FetchSingleActionResult
    {
        public string RequestVerb { get; set; }
        public string RequestUrl { get; set; }
        public IDictionary<string, string> RequestHeaders { get; set; }
        public string RequestPayload { get; set; }
        /// <summary>
        /// Stays null when the call fails at the transport level.
        /// </summary>
        public HttpStatusCode? ResponseCode { get; set; }
        public string ResponsePayload { get; set; }
        /// <summary>
        /// Set only when the call succeeds and paths are extracted; it stays null on either error.
        /// </summary>
        public string[] ResponsePaths { get; set; }
    }

    public class FetchSingleActionAction : IAsynAction<FetchSingleActionParams, FetchSingleActionResult>
    {
        public void Initialise(Monitor<FetchSingleActionParams, FetchSingleActionResult> monitor)
        {

        }

        public void Execute(
           Monitor<FetchSingleActionParams, FetchSingleActionResult> monitor)
        {
            // TryLocate may find no service; the proxy passed on is then null.
            var internetEnvironment = ZoneApplication.Current.Services.TryLocate<IInternetEnvironmentService>();
            var tokenProcessor = ObjectFactory.CreateProcessor();
            var player = ObjectFactory.CreatePlayer(monitor.Parameter.ExchangeDialect);
            string requestUrl;
            string requestPayload = string.Empty;
            HttpStatusCode? responceCode = null;
            string responsePayload = string.Empty;
            string[] responePaths = null;

            // Setup player
            player.Initialise();
            // The caller is built after the player is initialised. RequestHeaders is enumerated
            // inside CreateCaller, so it must not be null.
            var caller = CreateCaller(internetEnvironment?.ProxyConfig,
                                      monitor.Parameter.RequestHeaders,
                                      player);

            // Update preloads
            ObjectFactory.UpdateTokenSource(tokenProcessor, monitor.Parameter.QueryValues);
            // URL encoding applies only to the URL. The post-processor is swapped before the
            // payload is resolved, so the payload gets the player's encoding instead.
            tokenProcessor.PostProcessor = (value) => URLHelper.UrlEncode(value);
            requestUrl = tokenProcessor.ResolveStringTokens(monitor.Parameter.RequestUrlTemplate, string.Empty);

            // The verb test is exact and case-sensitive, so "post" is treated as having no
            // payload.
            if (HasPayload(monitor.Parameter.RequestVerb))
            {
                tokenProcessor.PostProcessor = player.ContentEncoder;
                requestPayload = tokenProcessor.ResolveStringTokens(monitor.Parameter.RequestPayloadTemplate, string.Empty);
            }

            // Call the result
            try
            {
                if (HasPayload(monitor.Parameter.RequestVerb))
                {
                    responsePayload = caller.ExecuteRaw(monitor.Parameter.RequestVerb, requestUrl, requestPayload);
                }
                else
                {
                    responsePayload = caller.ExecuteRaw(monitor.Parameter.RequestVerb, requestUrl);
                }
                // Paths are extracted from the raw response text before FormatResult replaces
                // responsePayload.
                using (TextReader sr = new StringReader(responsePayload))
                {
                    responePaths = player.ExtractPaths(requestUrl, sr);
                }
                // Any normal return from ExecuteRaw is recorded as 200 OK.
                responceCode = HttpStatusCode.OK;
                responsePayload = player.FormatResult(responsePayload);
            }
            catch (APIResponseException hrExp)
            {
                // The server's status code and body are reported instead of being thrown.
                responceCode = hrExp.StatusCode;
                responsePayload = hrExp.Response;
            }
            catch (APITransportException anExp)
            {
                // No status code is set. The payload becomes the inner exception's text, or null
                // when there is none. Any other exception type escapes Execute after Finalise
                // runs, and no result is set.
                responsePayload = anExp.InnerException?.ToString();
            }
            finally
            {
                player.Finalise();
            }
            // The request values that were actually sent are echoed next to the response, so the
            // caller can see the resolved URL and payload.
            monitor.Result = new FetchSingleActionResult
            {
                RequestVerb = monitor.Parameter.RequestVerb,
                RequestUrl = requestUrl,
                RequestHeaders = monitor.Parameter.RequestHeaders,
                RequestPayload = requestPayload,
                ResponseCode = responceCode,
                ResponsePayload = responsePayload,
                ResponsePaths = responePaths
            };
        }

        /// <summary>
        /// Empty, so a request already in flight is not cancelled.
        /// </summary>
        public void Abandon()
        {

        }

        /// <summary>
        /// Construct the caller
        /// </summary>
        /// <param name="proxyConfig"></param>
        /// <param name="requestHeaders"></param>
        /// <param name="player"></param>
        /// <returns></returns>
        private EndPoint.APICallPlayer CreateCaller(ProxyConfig proxyConfig,
                                                    IDictionary<string, string> requestHeaders,
                                                    IPlayer player)
        {
            // Each request header is copied into the caller's AdditionalHeaders, and the proxy is
            // set from the environment, possibly to null.
            var caller = new EndPoint.APICallPlayer(120, null, player, null);
            caller.ProxyLocation = proxyConfig;
            foreach (var pair in requestHeaders)
            {
                caller.AdditionalHeaders.Add(pair.Key, pair.Value);
            }
            return caller;
        }

        /// <summary>
        /// Checks end point type to determine if a request payload exists
        /// </summary>
        /// <returns></returns>
        private bool HasPayload(string requestVerb)
        {
            // Ordinal, exact match against upper-case "POST"; any other verb, including lower
            // case, sends no body.
            return requestVerb.Equals("POST");
        }
    }
}
