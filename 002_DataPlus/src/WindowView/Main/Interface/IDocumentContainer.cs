/*
 * Declares what a main-window document must offer: a settable super panel type, staged preview
 * data, source, merged and present merge column collections, and a dual preview model. Its methods
 * open a document by path, reload the source and presentation, report operation data changes, and
 * start processing an executor, returning a monitor for it.
 */
using DataApp.Shared.Engine.Exchange.Stage;
using DataPlus.Engine.Exchange.Merge;
using DataPlus.WPFGUI.ViewControl.PreviewSource;
using DataPlus.WPFGUI.WindowView.Main.Constant;

namespace DataPlus.WPFGUI.WindowView.Main.Interface
{
    public interface IDocumentContainer
    {
        SuperPanelType SuperPanelType { get; set; }

        StageTable PreviewData { get; }
        MergeColumnCollection MergeColumnsSource { get; }
        MergeColumnCollection MergeColumnsMerged { get; }
        MergeColumnCollection MergeColumnsPresent { get; }

        DataPreviewDualModel PreviewSource { get; }

        void Document_Open(string documentPath);

        void RefreshPresentation();
        void LoadSource();

        void OperationDataChanged();

        DataPlus.Engine.AsyncOperations.OperationExecution.Interface.IOperationMonitor StartProcessing(System.Type typeSource, DataPlus.Engine.Operation.Executor.Shared.OperationExecutor_Base operationExecutor);
    }
}
