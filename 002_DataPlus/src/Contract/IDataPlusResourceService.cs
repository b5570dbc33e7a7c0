/*
 * Declares the resource service contract that hands out shared application objects: a background
 * processor, an operation execution manager, proxy records, data profiles, tool defaults and two
 * recent-file lists. It also offers calls to refresh settings and defaults and to check the proxy
 * manager.
 */
using WelmeLio.Core.Architecture.Interface;
using DataPlus.Engine.AsyncOperations.OperationExecution;
using WelmeLio.Core.Architecture;
using DataApp.Shared.Engine.FormatList;
using DataPlus.Engine.ProxyEngine;
using DataPlus.WPFGUI.Model;
using WelmeLio.Core.WPFGUI.Common;

namespace DataPlus.WPFGUI.Contract
{
    public interface IDataPlusResourceService : IService
    {
        Background SharedProcessor { get; }
        OperationExecuteManager OperationProcessor { get; }
        ProxyRecordCollection ProxyConfig { get; }
        DataProfileCollection DataProfiles { get; }
        ToolDefaultValues DefaultValues { get; }
        MRUFileCollection MRUFilesLocation { get; }
        MRUFileCollection MRUFilesDocument { get; }

        void RefreshSettings();
        void RefreshDefaultValues();
        void CheckProxyManager();
    }
}
