/*
 * Turns a JSON output-format rule into a target descriptor for a file container. It copies the
 * shared text-file settings plus two JSON switches, root-object creation and compact formatting.
 * ResolveTarget puts these into a JSONTargetInstanceDescriptor taken from the context store under
 * this processor's ID. It then adds a path resolved from the file-name template and an optional
 * namer and logger.
 */
namespace DataStream.Engine.Job.Processors.OutputFormat.Formatters
{
    using DataApp.Shared.Engine.Exchange.Source.Interface;
    using DataApp.Shared.Engine.Exchange.Target.Common;
    using DataApp.Shared.Engine.Exchange.Target.Descriptor;
    using DataApp.Shared.Engine.Exchange.Target.Instance.Target;
    using DataApp.Shared.Engine.Exchange.Target.Interface;
    using DataStream.Engine.Job.Helper;
    using DataStream.Engine.Job.Processors.OutputFormat.Shared;
    using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
    using WelmeLio.Core.Text.Extensions;
    using WelmeLio.Core.Text.TextFile;

    public class ProcessorFormat_JSON : ProcessorFormat_Base
    {
        private readonly string _fileNameTemplate;
        private readonly bool _useSourceEncoding;
        private readonly TextFileEncoding.EncodingSupported _fileEncoding;
        private readonly string _encodingSpecific;
        private LineBreak.Format _lineSeperator;
        private bool _appendExtraLine;
        private readonly bool _createRootObject;
        private readonly bool _compactFormat;

        public ProcessorFormat_JSON(RuleFormat_JSON ruleCopy) : base(ruleCopy)
        {
            _fileNameTemplate = ruleCopy.FileNameTemplate;
            _useSourceEncoding = ruleCopy.TextFile.UseSourceEncoding;
            _fileEncoding = ruleCopy.TextFile.Encoding;
            _encodingSpecific = ruleCopy.TextFile.EncodingSpecific;
            _lineSeperator = ruleCopy.TextFile.LineSeperator;
            _appendExtraLine = ruleCopy.TextFile.AppendExtraLine;
            // These two flags are the only JSON-specific settings; everything above them is the
            // same text-file block that the CSV and HTML formats read.
            _createRootObject = ruleCopy.CreateRootObject;
            _compactFormat = ruleCopy.CompactFormat;
        }

        public override ITargetDescriptor ResolveTarget(ProcessorContext processorContext, ITargetContainerDescriptor containerDescriptor, ISourceDescriptor sourceDescriptor)
        {
            // Non-file containers, or a null container, make this format inapplicable, and the
            // method returns null.
            var fileTarget = containerDescriptor as BaseTargetContainerFileDescriptor;
            if (fileTarget == null)
                return null;

            // The store lookup is keyed by this processor and its ID string; the lambda gives the
            // instance descriptor built from the copied settings, including both JSON flags.
            var instanceDescriptor = processorContext.Store.GetValue(this, ID.ToString(), () => new JSONTargetInstanceDescriptor
            {
                ProfileID = ID,
                ShaperID = ShaperID,
                UseSourceEncoding = _useSourceEncoding,
                Encoding = _fileEncoding,
                EncodingSpecific = _encodingSpecific,
                LineSeperator = _lineSeperator,
                AppendExtraLine = _appendExtraLine,
                CreateRootObject = _createRootObject,
                CompactFormat = _compactFormat
            });
            // A fresh descriptor is made per call with the resolved path. Shaper and Logger stay
            // null when the context resolves no shaper or logger for the stored IDs.
            var descriptor = new JSONTargetDescriptor(fileTarget, instanceDescriptor, processorContext.ResolveTargetPath(containerDescriptor, _fileNameTemplate))
            {
                Shaper = processorContext.ResolveContainerShaper(ShaperID)?.CreateNamer(processorContext),
                Logger = processorContext.ResolveContainerLogger(LoggerID)?.ResolveTarget(processorContext, containerDescriptor, sourceDescriptor)
            };

            return descriptor;
        }
    }
}
