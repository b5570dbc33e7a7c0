/*
 * Declares an endpoint's contract: it is initialised with an orchestrator, a player and a log
 * target, returns a string array per fetch with the request URL as an out value, and is closed.
 */
namespace DataPlus.Engine.DataEnhancement.Contract
{
    using WelmeLio.Core.Architecture.Logging.Interface;

    using WelmeLio.Core.WEB.ProxyManager.Model;

    using DataPlus.Engine.DataEnhancement.Helper;

    internal interface IEndPoint
    {
        void Initialise(IOrchestrator orchestrator, IPlayer player, ILogTarget logTarget);

        string[] Fetch(ProxyConfig proxyConfig, QueryData queryData, out string requestUrl);

        void Close();
    }
}
