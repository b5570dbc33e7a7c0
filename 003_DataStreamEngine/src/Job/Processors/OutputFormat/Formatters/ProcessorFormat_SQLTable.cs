/*
 * Turns a SQL table output-format rule into a target descriptor for a SQL Server container. The
 * constructor keeps the table-name template and the rule's actions for a missing or existing
 * table. ResolveTarget converts those actions with SQLTableMapper into the exchange-layer enums
 * and stores them in a SQLTableTargetInstanceDescriptor under this processor's ID. It then
 * resolves a table name rather than a file path.
 */
namespace DataStream.Engine.Job.Processors.OutputFormat.Formatters
{
    using DataApp.Shared.Engine.Exchange.Source.Interface;
    using DataApp.Shared.Engine.Exchange.Target.Descriptor;
    using DataApp.Shared.Engine.Exchange.Target.Instance.Container;
    using DataApp.Shared.Engine.Exchange.Target.Instance.Target;
    using DataApp.Shared.Engine.Exchange.Target.Interface;
    using DataStream.Engine.Job.Helper;
    using DataStream.Engine.Job.Processors.OutputFormat.Mapper;
    using DataStream.Engine.Job.Processors.OutputFormat.Shared;
    using DataStream.Engine.Job.Rules.OutputFormat.Formatters;

    public class ProcessorFormat_SQLTable : ProcessorFormat_Base
    {
        private readonly string _tableNameTemplate;
        private readonly RuleFormat_SQLTable.TableMissingAction _missingTableAction;
        private readonly RuleFormat_SQLTable.TableExistsAction _existingTableAction;
        public ProcessorFormat_SQLTable(RuleFormat_SQLTable ruleCopy) : base(ruleCopy)
        {
            _tableNameTemplate = ruleCopy.TableNameTemplate;
            _missingTableAction = ruleCopy.MissingTableAction;
            _existingTableAction = ruleCopy.ExistingTableAction;
        }

        public override ITargetDescriptor ResolveTarget(ProcessorContext processorContext, ITargetContainerDescriptor containerDescriptor, ISourceDescriptor sourceDescriptor)
        {
            // Only a SQLServerTargetContainer qualifies; anything else, or null, returns null.
            var sqlTarget = containerDescriptor as SQLServerTargetContainer;
            if (sqlTarget == null)
                return null;

            // The rule's enums are converted here, not in the constructor, so the mapper's
            // fallbacks apply when the instance descriptor is built.
            var instanceDescriptor = processorContext.Store.GetValue(this, ID.ToString(), () => new SQLTableTargetInstanceDescriptor
            {
                ProfileID = ID,
                MissingTableAction = _missingTableAction.ToMissingTableAction(),
                ExistingTableAction = _existingTableAction.ToTableExistsAction()
            });
            // ResolveTargetTable fills the table-name template against this container. Shaper and
            // Logger remain null if their IDs do not resolve.
            var descriptor = new SQLTableTargetDescriptor(sqlTarget, instanceDescriptor, processorContext.ResolveTargetTable(containerDescriptor, _tableNameTemplate))
            {
                Shaper = processorContext.ResolveContainerShaper(ShaperID)?.CreateNamer(processorContext),
                Logger = processorContext.ResolveContainerLogger(LoggerID)?.ResolveTarget(processorContext, containerDescriptor, sourceDescriptor)
            };

            return descriptor;
        }
    }
}
