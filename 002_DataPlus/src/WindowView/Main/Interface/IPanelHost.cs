/*
 * Declares the host that panels report to: it exposes the current operation definition and a fill
 * highlight effect, builds executors, checks whether execution is possible and raises property
 * change notifications.
 */
using System.ComponentModel;
using DataPlus.Engine.Operation.Executor.Shared;
using DataPlus.Engine.Operation.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;

namespace DataPlus.WPFGUI.WindowView.Main.Interface
{
    public interface IPanelHost : IPanelCenter, INotifyPropertyChanged
    {
        IOperationDefinitionRoot Operation { get; }
        ICellPresentEffect FillHighlight { get; }

        OperationExecutor_Base Operation_CreateExecuter(OperationContext operationContext);

        bool CanExecute();
    }
}
