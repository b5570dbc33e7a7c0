/*
 * Declares a service that lists open document containers with a change counter and can refresh the
 * window lists or close every window.
 */
using System.Collections.ObjectModel;
using DataPlus.WPFGUI.WindowView.Main.Interface;
using WelmeLio.Core.Architecture.Interface;

namespace DataPlus.WPFGUI.Contract
{
    public interface IDataPlusWindowManagerService : IService
    {
        ReadOnlyCollection<IDocumentContainer> OpenWindows {get;}
        int OpenWindowChangeCount { get; }

        void RefreshWindowLists();
        void CloseAllWindows();
    }
}
