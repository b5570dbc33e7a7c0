/*
 * Declares a disposable operation panel that is hosted by an IPanelHost, holds an operation
 * definition and builds its executor from an OperationContext. The source, merge and present
 * change calls notify it of data changes, and it creates and updates a cell preview effect,
 * answers a periodic callback and saves its settings.
 */
using System;

using DataPlus.Engine.Exchange.Merge;
using DataPlus.Engine.Operation.Executor.Shared;
using DataPlus.Engine.Operation.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;

namespace DataPlus.WPFGUI.WindowView.Main.Interface
{
    public interface IOperationPanel : IDisposable
    {
        IPanelHost Parent { get; }
        string Title { get; }

        IOperationDefinitionRoot Operation { get; set; }

        OperationExecutor_Base Operation_CreateExecuter(OperationContext operationContext);

        bool Operation_CanExecute(object objParam);

        void SourceDataChanged();
        void MergeDataChanged();
        void PresentDataChanged();

        void UpdateMerged(MergeColumnCollection mergeColumnPresentation);

        ICellPresentEffect CreatePreviewEffect();
        bool UpdatePreviewEffect(ICellPresentEffect cellPresentEffect);

        bool PeriodCallback();

        void SaveSettings();
    }
}
