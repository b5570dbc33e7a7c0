/*
 * Declares what an orchestrator offers its endpoints: a log handle, a proxy manager, request
 * headers and output paths, plus calls that fill the next QueryData and record a row's result or
 * exception by its ulong row id.
 */
namespace DataPlus.Engine.DataEnhancement.Contract
{
    using WelmeLio.Core.WEB.ProxyManager.Interface;

    using AsyncOperations.OperationExecution.LogManagment.Interface;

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
}
