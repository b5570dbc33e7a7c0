namespace DataPlus.Engine.DataEnhancement.Contract
{
    using System.IO;

    using WelmeLio.Core.Architecture.Logging.Interface;
    using WelmeLio.Core.WEB.ProxyManager.Interface;

    using AsyncOperations.OperationExecution.LogManagment.Interface;
    using WelmeLio.Core.WEB.ProxyManager.Model;

    using DataPlus.Engine.DataEnhancement.Helper;
    using System;
    using System.Collections.Generic;

    internal interface IOrchestrator
    {
        ILogHandle LogHandle { get; }
        IProxyManager ProxyManager { get; }

        Dictionary<string, string> RequestHeaders { get; }

        string[] OutputPaths { get; }

        bool NextRow(QueryData queryData);

        void Update(ulong rowID, string[] resultData);

        void Error(ulong rowID, Exception expError);
    }

    internal interface IPlayer
    {
        string ContentType { get; }
        Func<string, string> ContentEncoder { get; }

        void Initialise();
        void Finalise();

        string[] ExtractPaths(string url, TextReader streamSource);
        string[] Process(string url, TextReader streamSource, string[] outputPaths);
        string FormatResult(string result);
    }

    internal interface IEndPoint
    {
        void Initialise(IOrchestrator orchestrator, IPlayer player, ILogTarget logTarget);

        string[] Fetch(ProxyConfig proxyConfig, QueryData queryData, out string requestUrl);

        void Close();
    }
}
