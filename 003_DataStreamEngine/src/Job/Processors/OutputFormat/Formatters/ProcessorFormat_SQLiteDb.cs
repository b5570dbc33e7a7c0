/*
 * Turns a SQLite output-format rule into a target descriptor for a directory container. The
 * database file name comes already resolved from the rule. The table name is worked out per call
 * from a template. ResolveTarget stores the file name in a SQLiteDbTargetInstanceDescriptor keyed
 * by this processor's ID.
 */
namespace DataStream.Engine.Job.Processors.OutputFormat.Formatters
{
    using DataApp.Shared.Engine.Exchange.Source.Interface;
    using DataApp.Shared.Engine.Exchange.Target.Descriptor;
    using DataApp.Shared.Engine.Exchange.Target.Instance.Container;
    using DataApp.Shared.Engine.Exchange.Target.Instance.Target;
    using DataApp.Shared.Engine.Exchange.Target.Interface;
    using DataStream.Engine.Job.Helper;
    using DataStream.Engine.Job.Processors.OutputFormat.Shared;
    using DataStream.Engine.Job.Rules.OutputFormat.Formatters;

    public class ProcessorFormat_SQLiteDb : ProcessorFormat_Base
    {
        private readonly string _fileName;
        private readonly string _tableNameTemplate;
        public ProcessorFormat_SQLiteDb(RuleFormat_SQLiteDb ruleCopy) : base(ruleCopy)
        {
            // The rule's ResolvedFileName is taken as is; no template is applied to the database
            // file name here.
            _fileName = ruleCopy.ResolvedFileName;
            _tableNameTemplate = ruleCopy.TableNameTemplate;
        }

        public override ITargetDescriptor ResolveTarget(ProcessorContext processorContext, ITargetContainerDescriptor containerDescriptor, ISourceDescriptor sourceDescriptor)
        {
            // SQLite output needs a DirectoryTargetContainer; other containers, or null, give
            // null.
            var dirTarget = containerDescriptor as DirectoryTargetContainer;
            if (dirTarget == null)
                return null;

            var instanceDescriptor = processorContext.Store.GetValue(this, ID.ToString(), () => new SQLiteDbTargetInstanceDescriptor
            {
                ProfileID = ID,
                FileName = _fileName,
            });
            // The directory container and stored file name fix the database, and
            // ResolveTargetTable supplies the table inside it from the template.
            var descriptor = new SQLiteTableTargetDescriptor(dirTarget, instanceDescriptor, processorContext.ResolveTargetTable(containerDescriptor, _tableNameTemplate))
            {
                Shaper = processorContext.ResolveContainerShaper(ShaperID)?.CreateNamer(processorContext),
                Logger = processorContext.ResolveContainerLogger(LoggerID)?.ResolveTarget(processorContext, containerDescriptor, sourceDescriptor)
            };

            return descriptor;
        }
    }
}
