/*
 * HTTP endpoint that fetches response paths for one query at a time on behalf of an orchestrator.
 * The constructor normalises the verb to GET or POST and keeps the payload template only for POST.
 * Initialise must run before Fetch: it builds the APICallPlayer from the orchestrator's output
 * paths and request headers. Fetch resolves the URL and payload templates against the query
 * values, sets the proxy and calls the API with retries. Close nulls the player and aborts it,
 * which also ends the retry loop. Each Fetch call changes the shared TokenProcessor's token source
 * and post-processor.
 */
using DataApp.Shared.Engine.Exchange.Stage;
using DataPlus.Engine.DataEnhancement.Contract;
using DataPlus.Engine.DataEnhancement.Helper;
using DataPlus.Engine.DataEnhancement.Model;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Text.Serialisation.Scripting;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Direct.API.Excpetions;
using WelmeLio.Core.WEB.ProxyManager.Model;
using System;
using System.Threading;

namespace DataPlus.Engine.DataEnhancement.EndPoint
{
    internal class EndPointHTTP : IEndPoint
    {
        /// <summary>
        /// Stays empty for GET, so FetchRetry takes the no-body path.
        /// </summary>
        private readonly string _requestPayloadTemplate = string.Empty;
        private readonly string _requestVerb;
        private readonly string _requestUrlTemplate;
        private readonly TokenProcessor _tokenProcessor;

        /// <summary>
        /// Null before Initialise and after Close. Fetch and FetchRetry test for null to detect
        /// either state.
        /// </summary>
        private APICallPlayer _apiCallPlayer;
        private ILogTarget _logTarget;
		public EndPointHTTP(EnhancementDescriptor enhancementDescriptor,
                            TokenProcessor tokenProcessor)
        {
            _requestVerb = CleanRequestVerb(enhancementDescriptor.RequestVerb);
            _requestUrlTemplate = enhancementDescriptor.RequestUrlTemplate;
            // HasPayload reads _requestVerb, so this check must come after the verb is assigned.
            if (HasPayload())
            {
                _requestPayloadTemplate = enhancementDescriptor.RequestPayloadTemplate;
            }
            _tokenProcessor = tokenProcessor;
        }

        public void Initialise(IOrchestrator orchestrator,
                               IPlayer player,
                               ILogTarget logTarget)
        {
            // The player comes from the orchestrator's output paths, and the orchestrator's
            // request headers are copied in below.
            _apiCallPlayer = new APICallPlayer(120, null, player, orchestrator.OutputPaths);
            _logTarget = logTarget;

			foreach(var pair in orchestrator.RequestHeaders)
			{
				_apiCallPlayer.AdditionalHeaders.Add(pair.Key, pair.Value);
			}
        }

        public string[] Fetch(ProxyConfig proxyConfig,
                              QueryData queryData,
                              out string requestUrl)
        {
            string requestPayload = string.Empty;

            ObjectFactory.UpdateTokenSource(_tokenProcessor, queryData.QueryValues);
            _tokenProcessor.PostProcessor = (value) => URLHelper.UrlEncode(value);
            // Query values are URL-encoded while the URL is resolved. Example: a value containing
            // a space is encoded before it is placed in the template.
            requestUrl = _tokenProcessor.ResolveStringTokens(_requestUrlTemplate, string.Empty);

            if (this.HasPayload())
            {
                // The encoder is null if Initialise has not run yet.
                _tokenProcessor.PostProcessor = _apiCallPlayer?.Player.ContentEncoder;
                requestPayload = _tokenProcessor.ResolveStringTokens(_requestPayloadTemplate, string.Empty);
            }

            // The proxy is set only when the player exists. Without a player, FetchRetry returns
            // null without making a call.
            _apiCallPlayer?.ProxyLocation = proxyConfig;
            return FetchRetry(requestUrl,
                              requestPayload,
                              5);
        }

        public void Close()
        {
            if (_apiCallPlayer is not null)
            {
                // The field is cleared before Abort, so a FetchRetry loop on another thread sees
                // null and stops instead of retrying.
                var apiCallPlayer = _apiCallPlayer;
                _apiCallPlayer = null;
                apiCallPlayer.Abort();
            }
        }

        /// <summary>
        /// Examples: null or "" become GET, "post" becomes POST, and "PUT" becomes GET. Only GET
        /// and POST ever reach the rest of the class.
        /// </summary>
        public static string CleanRequestVerb(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return "GET";
            }

            if (source.ToUpper() == "POST")
            {
                return "POST";
            }
            return "GET";
        }

        /// <summary>
        /// Makes up to retryCount + 1 attempts and rethrows the last APIBaseException. With 5:
        /// failure one waits 3 to 10 ms, failure five waits 15 to 50 ms, and failure six throws. It
        /// returns null if Close clears the player.
        /// </summary>
        private string[] FetchRetry(string requestUrl,
                                    string requestPayload,
                                    int retryCount)
        {
            int breakoutCounter = 0;
            var rng = new Random();
            APICallPlayer apiCallPlayer;

            while ((apiCallPlayer = _apiCallPlayer) is not null)
            {
                try
                {
                    // An empty payload, including a POST whose template resolved to empty, uses
                    // the overload with no body.
                    if (string.IsNullOrEmpty(requestPayload))
                    {
                        return apiCallPlayer.ExecuteAPI(_requestVerb, requestUrl);
                    }
                    return apiCallPlayer.ExecuteAPI(_requestVerb, requestUrl, requestPayload);
                }
                catch (APIBaseException)
                {
                    if (breakoutCounter >= retryCount)
                    {
                        throw;
                    }
                }
                // Checked after a failure and before the sleep, so a Close during the call ends
                // the loop without waiting.
                if (_apiCallPlayer is null)
                {
                    break;
                }
                breakoutCounter++;
                Thread.Sleep(breakoutCounter * rng.Next(3, 11));
            }
            return null;
        }

        private bool HasPayload()
        {
            return _requestVerb.Equals("POST");
        }
    }
}
