/*
 * Builds the file logger target for a job run. It finds the directory output container named by
 * ContainerID, then gets that container's descriptor and this logger's encoding profile from the
 * processor context's Store. It joins the container with the file name template into a
 * FileLoggerDescriptor. The template and encoding settings are copied from the rule once, at
 * construction.
 */
using DataApp.Shared.Engine.Exchange.LoggerDescriptor;
using DataApp.Shared.Engine.Exchange.LoggerDescriptor.Instance;
using DataApp.Shared.Engine.Exchange.LoggerDescriptor.Interface;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Processors.OutputContainer.Containers;
using DataStream.Engine.Job.Processors.OutputLogger.Shared;
using DataStream.Engine.Job.Processors.OutputShaper.Shared;
using DataStream.Engine.Job.Rules.OutputLogger.Loggers;
using WelmeLio.Core.Text.TextFile;

namespace DataStream.Engine.Job.Processors.OutputLogger.Formaters
{
    public class ProcessorLogger_File : ProcessorLogger_Base
    {
        #region Parameters
        private readonly string _fileNameTemplate;
        private readonly TextFileEncoding.EncodingSupported _fileEncoding;
        private readonly string _encodingSpecific;
        #endregion

        public ProcessorLogger_File(RuleLogger_File ruleCopy) : base(ruleCopy)
        {
            _fileNameTemplate = ruleCopy.FileNameTemplate;
            _fileEncoding = ruleCopy.Encoding;
            _encodingSpecific = ruleCopy.EncodingSpecific;
        }

        public override ILoggerDescriptor ResolveTarget(
            ProcessorContext processorContext, ITargetContainerDescriptor containerDescriptor, ISourceDescriptor sourceDescriptor)
        {
            // The `as` cast gives null when the resolved container is not a directory output, and
            // the method then returns null instead of a descriptor.
            var loggerDirectory = processorContext.ResolveContainerTarget(ContainerID) as ProcessorOutput_Directory;
            if (loggerDirectory == null)
                return null;

            // Store is keyed by this processor and the container's Guid text, with the lambda that
            // builds the container descriptor handed over as the factory for that key.
            var loggerInfo = processorContext.Store.GetValue<ProcessorLogger_Base, ITargetContainerDescriptor>(this, $"{ContainerID.ToString()}", () => loggerDirectory.CreateDescriptor(processorContext));

            // Keyed by this logger's own ID rather than ContainerID, so the encoding profile is
            // stored apart from the container descriptor above.
            var instanceProfile = processorContext.Store.GetValue(this, $"{ID.ToString()}", () => new FileLoggerInstanceDescriptor()
            {
                ContainerID = ID,
                Encoding = _fileEncoding,
                EncodingSpecific = _encodingSpecific
            });

            // The file path comes from ResolveTargetPath applied to the container descriptor and
            // the unexpanded template kept since construction.
            return new FileLoggerDescriptor(processorContext.ResolveTargetPath(loggerInfo, _fileNameTemplate))
            {
                Profile = instanceProfile
            };
        }
    }
}
