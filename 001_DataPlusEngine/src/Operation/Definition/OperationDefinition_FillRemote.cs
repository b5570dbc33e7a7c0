/*
 * Holds the settings for an operation that fills rows from a remote request: verb, URL template,
 * headers, payload template, exchange dialect, a SkipFilled flag, a per-row cost and a result
 * column map. Each scalar setter goes through SetAndNotifyChanging with the base
 * NotifyBeforeChange/NotifyAfterChange callbacks, so the base raises Changing and Changed events
 * and clears its cached executability. The private copy constructor backs Clone and builds new
 * collection objects owned by the copy. CreateOperation hands this definition and a context to
 * OperationExecutorFillRemote, which does the work at run time.
 */
namespace DataPlus.Engine.Operation.Definition
{
    using System.Xml.Serialization;

    using DataPlus.Engine.DataEnhancement.Constant;
    using DataPlus.Engine.Operation.Definition.Shared;
    using DataPlus.Engine.Operation.Executor;
    using DataPlus.Engine.Operation.Executor.Shared;

    using WelmeLio.Core.Common;

    public class OperationDefinition_FillRemote : OperationDefinition_Base
    {
        private string _requestVerb;
        private string _requestUrlTemplate;
        private readonly RequestHeaderCollection _requestHeaders;
        private string _requestPayloadTemplate;
        private Dialect _exchangeDialect;
        private bool _skipFilled;
        private decimal _costPerRow;
        private readonly ColumnMapCollection _resultMap;

        /// <summary>
        /// Defaults for a new definition: verb "GET", empty URL and payload templates, JSON
        /// dialect, SkipFilled on and a CostPerRow of 0.0015. Both collections are created with
        /// this definition as their owner.
        /// </summary>
        public OperationDefinition_FillRemote()
        {
            _requestVerb = "GET";
            _requestUrlTemplate = string.Empty;
            _requestHeaders = new RequestHeaderCollection(this);
            _requestPayloadTemplate = string.Empty;
            _exchangeDialect = Dialect.JSON;
            _skipFilled = true;
            _costPerRow = 0.0015M;
            _resultMap = new ColumnMapCollection(this);
        }

        /// <summary>
        /// base(ruleCopy) copies the name and the exchange. The header and result-map collections
        /// are new objects built from the source's collections and owned by this copy, so edits to
        /// them are reported to the copy rather than to the source.
        /// </summary>
        private OperationDefinition_FillRemote(OperationDefinition_FillRemote ruleCopy) : base(ruleCopy)
        {
            _requestVerb = ruleCopy._requestVerb;
            _requestUrlTemplate = ruleCopy._requestUrlTemplate;
            _requestHeaders = new RequestHeaderCollection(this, ruleCopy._requestHeaders);
            _requestPayloadTemplate = ruleCopy._requestPayloadTemplate;
            _exchangeDialect = ruleCopy._exchangeDialect;
            _skipFilled = ruleCopy._skipFilled;
            _costPerRow = ruleCopy._costPerRow;
            _resultMap = new ColumnMapCollection(this, ruleCopy._resultMap);
        }

        /// <summary>
        /// Also serves as the default Name, because the base MakeNewRuleName returns TypeName when
        /// no name has been set.
        /// </summary>
        [XmlIgnore()] public override string TypeName => "Enhance data from API";

        public string RequestVerb
        {
            get { return _requestVerb; }
            set { SetAndNotifyChanging(ref _requestVerb, value, nameof(RequestVerb), NotifyBeforeChange, NotifyAfterChange); }
        }

        public string RequestUrlTemplate
        {
            get { return _requestUrlTemplate; }
            set { SetAndNotifyChanging(ref _requestUrlTemplate, value, nameof(RequestUrlTemplate), NotifyBeforeChange, NotifyAfterChange); }
        }


        /// <summary>
        /// There is no setter, so the collection object stays fixed for the life of the definition;
        /// callers change its contents, not the reference.
        /// </summary>
        public RequestHeaderCollection RequestHeaders
        {
            get { return _requestHeaders; }
        }

        public string RequestPayloadTemplate
        {
            get { return _requestPayloadTemplate; }
            set { SetAndNotifyChanging(ref _requestPayloadTemplate, value, nameof(RequestPayloadTemplate), NotifyBeforeChange, NotifyAfterChange); }
        }

        public Dialect ExchangeDialect
        {
            get { return _exchangeDialect; }
            set { SetAndNotifyChanging(ref _exchangeDialect, value, nameof(ExchangeDialect), NotifyBeforeChange, NotifyAfterChange); }
        }

        public bool SkipFilled
        {
            get { return _skipFilled; }
            set { SetAndNotifyChanging(ref _skipFilled, value, nameof(SkipFilled), NotifyBeforeChange, NotifyAfterChange); }
        }

        public decimal CostPerRow
        {
            get { return _costPerRow; }
            set { SetAndNotifyChanging(ref _costPerRow, value, nameof(CostPerRow), NotifyBeforeChange, NotifyAfterChange); }
        }

        /// <summary>
        /// Read-only like RequestHeaders; only its contents change.
        /// </summary>
        public ColumnMapCollection ResultMap
        {
            get { return _resultMap; }
        }

        /// <summary>
        /// Returns false for a null or empty verb before asking the base, which defers to the
        /// exchange. The base caches this result in IsExecutable and clears the cache after each
        /// change reported through NotifyAfterChange.
        /// </summary>
        public override bool CanExecute()
        {
            if (string.IsNullOrEmpty(_requestVerb))
            {
                return false;
            }
            return base.CanExecute();
        }

        /// <summary>
        /// Goes through the private copy constructor so the clone gets its own collections.
        /// </summary>
        public override object Clone()
        {
            return new OperationDefinition_FillRemote(this);
        }

        /// <summary>
        /// A new executor object is created on each call; the definition itself is passed in along
        /// with the context.
        /// </summary>
        public override OperationExecutor_Base CreateOperation(OperationContext operationContext)
        {
            return new OperationExecutorFillRemote(operationContext, this);
        }
    }
}
