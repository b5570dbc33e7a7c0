/*
 * Hosts a single fill-remote operation panel for the document zone and relays the host's calls to
 * it. The constructor gives the panel its operation definition and asks it for a preview cell
 * effect. If an effect comes back, it is primed and added to the document preview's cell effects.
 * A 100 ms dispatcher timer calls the panel's periodic callback on the UI thread. Disposal stops
 * the timer, takes the effect back out of the preview and disposes the panel, in that order.
 */
using System.Windows.Threading;
using DataPlus.Engine.Exchange.Merge;
using DataPlus.Engine.Operation.Definition;
using DataPlus.Engine.Operation.Executor.Shared;
using DataPlus.Engine.Operation.Interface;
using DataPlus.WPFGUI.ViewControl.PreviewSource;
using DataPlus.WPFGUI.WindowView.Main.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;

namespace DataPlus.WPFGUI.WindowView.Main.Panel;

/// <summary>
/// Hosts the operation panel over the document.
/// </summary>
public class OperationHostModel : BaseComponentViewModel, IPanelHost
{
    private readonly IOperationPanel _panel;
    private readonly ICellPresentEffect? _fillHighlight;
    private readonly DispatcherTimer _timerPeriod;

    public OperationHostModel(ZoneBase zone) : base(zone)
    {
        _panel = new Operation_FillRemoteModel(zone, this);
        // The definition is assigned before the preview effect is requested, so the panel already
        // holds it when it builds the effect.
        _panel.Operation = new OperationDefinition_FillRemote();

        _fillHighlight = _panel.CreatePreviewEffect();
        if (_fillHighlight != null)
        {
            _panel.UpdatePreviewEffect(_fillHighlight);
            // The effect is added here and removed in DisposeObject, so the preview stops drawing
            // it once this host is gone.
            PreviewSource.CellEffects.Add(_fillHighlight);
        }

        _timerPeriod = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
        _timerPeriod.Tick += TimerPeriod_Tick;
        _timerPeriod.Start();
    }

    protected override void DisposeObject()
    {
        _timerPeriod.Stop();
        _timerPeriod.Tick -= TimerPeriod_Tick;

        if (_fillHighlight != null)
            PreviewSource.CellEffects.Remove(_fillHighlight);

        _panel.Dispose();
        base.DisposeObject();
    }

    /// <summary>
    /// Looked up in the zone on every access instead of being stored.
    /// </summary>
    public DataPreviewDualModel PreviewSource => Zone.Locate<IDocumentContainer>().PreviewSource;

    /// <summary>
    /// the operations offered; the one shown is <see cref="Panel"/>
    /// </summary>
    public IEnumerable<IOperationPanel> Tools => new[] { _panel };

    public IOperationPanel Panel => _panel;

    public IOperationDefinitionRoot Operation => _panel.Operation;

    public ICellPresentEffect? FillHighlight => _fillHighlight;

    public OperationExecutor_Base? Operation_CreateExecuter(OperationContext operationContext)
    {
        return _panel.Operation_CreateExecuter(operationContext);
    }

    public bool CanExecute()
    {
        // Passes a null parameter because no command argument applies here.
        return _panel.Operation_CanExecute(null);
    }

    public void SourceDataChanged() => _panel.SourceDataChanged();

    public void MergeDataChanged() => _panel.MergeDataChanged();

    public void PresentDataChanged() => _panel.PresentDataChanged();

    public void UpdateMerged(MergeColumnCollection mergeColumnPresentation) => _panel.UpdateMerged(mergeColumnPresentation);

    public void SaveSettings() => _panel.SaveSettings();

    /// <summary>
    /// the panel's preview settings changed: the effect takes them and the grid shows them
    /// </summary>
    public void UpdatePreview()
    {
        if (_fillHighlight != null)
            _panel.UpdatePreviewEffect(_fillHighlight);

        // The whole preview is redrawn, since the new settings may change how any cell looks.
        PreviewSource.RedrawAll();
    }

    /// <summary>
    /// the panel's preview overlay changed
    /// </summary>
    public void SubPanelChanged()
    {
        PreviewSource.RedrawAll();
    }

    private void TimerPeriod_Tick(object? sender, EventArgs e)
    {
        // Runs on the UI thread every 100 ms until DisposeObject stops the timer.
        _panel.PeriodCallback();
    }
}
