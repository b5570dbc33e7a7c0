using DataApp.Shared.Engine.Exchange.Stage;
using DataPlus.Engine.Exchange.Merge;
using DataPlus.Engine.Operation.Definition.Shared;
using DataPlus.Engine.Operation.Executor.Shared;
using DataPlus.Engine.Operation.Interface;
using DataPlus.WPFGUI.ViewControl.PreviewSource;
using DataPlus.WPFGUI.WindowView.Main.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;

namespace DataPlus.WPFGUI.WindowView.Main.Panel.Shared;

/// <summary>
/// Base model for operations doing as much shared work as possible with updates done through event subscriptions.
/// </summary>
public abstract class Operation_BaseModel<T>
    : BaseComponentViewModel, IOperationPanel
    where T : OperationDefinition_Base
{
    private IDocumentContainer? _documentContainer;
    
    private IPanelHost? _parentPanel;

    private T? _operationDefinition;

    #region Abstract and Virtual Methods

    public abstract string Title { get; }

    public abstract void SaveSettings();

    #endregion Abstract and Virtual Methods

    #region Construct / Dispose

    public Operation_BaseModel(ZoneBase zoneParent, IPanelHost parentPanel)
        : base(zoneParent)
    {
        _parentPanel = parentPanel;

        InDesignMode();
    }

    /// <summary>
    /// Clearing Operation goes through its setter, so the definition's handlers are removed and the
    /// change hooks run before the base dispose.
    /// </summary>
    protected override void DisposeObject()
    {
        if (_parentPanel != null)
        {
            _parentPanel = null;
        }

        InDesignMode();

        Operation = null;

        base.DisposeObject();
    }

    #endregion Construct / Dispose

    #region Overrides

    /// <summary>
    /// Located from the zone on first read and cached. A null result is not cached, so the lookup
    /// is retried on the next read.
    /// </summary>
    public IDocumentContainer? DocumentContainer
    {
        get
        {
            if (_documentContainer == null)
            {
                _documentContainer = this.Zone.Locate<IDocumentContainer>();
            }

            return _documentContainer;
        }
    }

    public IPanelHost? Parent => _parentPanel;

    public T? Operation
    {
        get => _operationDefinition;
        set
        {
            // Assigning the same instance does nothing, so handlers are never attached twice to
            // one definition.
            if (!Equals(_operationDefinition, value))
            {
                // Runs while Operation still returns the old definition, so overrides can read it
                // before it is released.
                OperationChanging();

                // The old definition's handlers are removed first; otherwise it would keep raising
                // changes into this panel.
                if (_operationDefinition != null)
                {
                    _operationDefinition.OperationChange -= _operationDefinition_OperationChange;
                    _operationDefinition.Exchange.ColumnsOutput.CollectionChanged -= ColumnsOutput_CollectionChanged;
                }

                _operationDefinition = value;

                if (_operationDefinition != null)
                {
                    _operationDefinition.Exchange.ColumnsOutput.CollectionChanged += ColumnsOutput_CollectionChanged;
                    _operationDefinition.OperationChange += _operationDefinition_OperationChange;
                }

                // Runs after the new definition's handlers are attached and before PropertyChanged
                // for Operation is raised.
                OperationChanged();

                this.RaisePropertyChanged(nameof(Operation));
            }
        }
    }

    IOperationDefinitionRoot? IOperationPanel.Operation
    {
        get => _operationDefinition;
        // Assigning a definition that is not a T through the interface throws
        // InvalidCastException. Null is allowed.
        set => Operation = (T?)value;
    }

    public DataPreviewDualModel? PreviewView => DocumentContainer?.PreviewSource;

    public StageTable? PreviewData => DocumentContainer?.PreviewData;

    #endregion Overrides

    /// <summary>
    /// Create an operating execution model using the current data defined by the user.
    /// </summary>
    public OperationExecutor_Base? Operation_CreateExecuter(OperationContext operationContext)
    {
        // Operation must be set before this is called.
        return _operationDefinition.CreateOperation(operationContext);
    }

    /// <summary>
    /// Determine if the operation can be executed or not.
    /// <br />
    /// Base implementation provides logic that checks the presented data to ensure there is data to be processed and passed to the underlying Operation.
    /// <br />
    /// Should be considered to be a boiler-plate check where specific views can be layered on top of this base logic.
    /// <br />
    /// As an example, 'Text to Columns' can evaluate the data columns and determine if the operation only processing a single column but with a different specialised view setup.
    /// </summary>
    /// <param name="objParam">optional parameter</param>
    /// <returns><c>true</c> - the operation can be executed.
    /// <br />
    /// <c>false</c> - the operation should not be executed as it will not do anything of value- The Output of the configuration operation is likely to be empty.
    /// </returns>
    public virtual bool Operation_CanExecute(object objParam)
    {
        // Returns false when there is no container or no preview data. Operation must be set once
        // preview rows exist.
        if (DocumentContainer?.PreviewData == null)
        {
            return false;
        }

        if (DocumentContainer.PreviewData.Rows.Count == 0) // we need data available for entry
        {
            return false;
        }

        // Once preview rows exist, the exchange makes the final decision.
        return _operationDefinition.Exchange.CanExecute();
    }
    
    public virtual void OperationChanging()
    {
        // nothing in base
    }

    public virtual void OperationChanged()
    {
        // nothing in base
    }

    public virtual void OperationPropertyChanged(string propertyName)
    {
        // nothing in base
    }

    public virtual void SourceDataChanged()
    {
        // nothing in base
    }

    public virtual void MergeDataChanged()
    {
        // nothing in base
    }

    public virtual void PresentDataChanged()
    {
        // nothing in base
    }

    public virtual void UpdateMerged(MergeColumnCollection mergeColumnPresentation)
    {
        // nothing in base
    }

    /// <summary>
    /// Null means this panel adds no preview effect.
    /// </summary>
    public virtual ICellPresentEffect? CreatePreviewEffect()
    {
        return null;
    }

    public virtual bool UpdatePreviewEffect(ICellPresentEffect cellPresentEffect)
    {
        return false;
    }

    public virtual bool PeriodCallback()
    {
        return false;
    }

    /// <summary>
    /// A change to the output columns only redraws the presentation; the source is not reloaded.
    /// This uses the cached field, so nothing happens until DocumentContainer has been read once.
    /// </summary>
    private void ColumnsOutput_CollectionChanged(
        IObservableCollectionIndexed<Engine.Operation.Definition.Shared.ColumnRef> sender,
        CollectionChangeEventIndexedEventArgs<Engine.Operation.Definition.Shared.ColumnRef> args)
    {
        _documentContainer?.RefreshPresentation();
    }

    /// <summary>
    /// Every change reaches OperationPropertyChanged. Only some changes also reload the source, and
    /// that needs the container to have been located already.
    /// </summary>
    private void _operationDefinition_OperationChange(Engine.Operation.Definition.Shared.OperationDefinition_Base sender, Engine.Operation.Events.OperationChangeEventArgs args)
    {
        // Notify of property changed
        OperationPropertyChanged(args.PropertyName);

        // Perform extra work that can be shared below.
        if (ShouldRefreshSource(args))
        {
            _documentContainer?.LoadSource();
        }
    }

    /// <summary>
    /// Decides from the property name, and for delimiter settings from the sending item, whether
    /// the source file must be read again.
    /// </summary>
    private bool ShouldRefreshSource(Engine.Operation.Events.OperationChangeEventArgs args)
    {
        // Shared logic that determines when the underlying view model should know when to refresh
        var exchange = _operationDefinition?.Exchange;
        var shouldRefresh = false;

        switch (args.PropertyName)
        {
            // nameof yields the constant "FileNameSource", so a null exchange does not matter
            // here.
            case nameof(exchange.FileNameSource):
            {
                shouldRefresh = true;
                break;
            }
            case nameof(DelimitersRuleSource.ProfilesEnabled):
            case nameof(DelimitersRuleSource.AutoDetectEnabled):
            case nameof(DelimitersRuleSource.AutoDetectUseProfileOpenClose):
            case nameof(DelimitersRuleSource.AutoDetectUseProfileEscape):
            case nameof(DelimitersRuleSource.LinesToSkip):
            case nameof(DelimitersRuleSource.MaxCellSize):
            case nameof(DelimitersRuleSource.FirstRowIsHeader):
            case nameof(DelimitersRuleSource.EncodingSpecific):
            case nameof(DelimitersRuleSource.Encoding):
            case nameof(DelimitersRuleSource.FieldOpen):
            case nameof(DelimitersRuleSource.FieldClose):
            case nameof(DelimitersRuleSource.FieldSeparate):
            {
                // Other delimiter rule objects, such as the output rules, raise the same property
                // names. Only the source rules trigger a reload.
                if (ReferenceEquals(args.Item, exchange?.DelimitersSourceSource))
                {
                    shouldRefresh = true;
                }
                break;
            }
        }

        return shouldRefresh;
    }
}
