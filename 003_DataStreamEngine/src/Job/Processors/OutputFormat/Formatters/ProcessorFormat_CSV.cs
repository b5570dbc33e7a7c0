/*
 * Turns a CSV output-format rule into a target descriptor for a file container. The constructor
 * copies the rule's text-file, cell-separator and delimiter settings into fields. ResolveTarget
 * packs them into a CSVTargetInstanceDescriptor fetched from the processor context's store under
 * this processor's ID. It then wraps that descriptor with a file path built from the name
 * template, plus an optional namer and logger.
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
    using WelmeLio.Core.TextTable.Shared;

    public class ProcessorFormat_CSV : ProcessorFormat_Base
    {
        private readonly string _fileNameTemplate;
        private readonly bool _useSourceEncoding;
        private readonly TextFileEncoding.EncodingSupported _fileEncoding;
        private readonly string _encodingSpecific;
        private LineBreak.Format _lineSeperator;
        private LineBreak.Format _cellSeperator;
        private readonly DelimeterSet _delimiters;
        private readonly bool _keepSkippedLines;
        private readonly bool _bAlwaysSurround;
        private bool _appendExtraLine;
        public ProcessorFormat_CSV(RuleFormat_CSV ruleCopy) : base(ruleCopy)
        {
            _fileNameTemplate = ruleCopy.FileNameTemplate;
            _useSourceEncoding = ruleCopy.TextFile.UseSourceEncoding;
            _fileEncoding = ruleCopy.TextFile.Encoding;
            _encodingSpecific = ruleCopy.TextFile.EncodingSpecific;
            _lineSeperator = ruleCopy.TextFile.LineSeperator;
            _appendExtraLine = ruleCopy.TextFile.AppendExtraLine;
            _cellSeperator = ruleCopy.CellSeperator;
            // Delimiter options are turned into a token set once, here; the skip-line and
            // always-surround flags are read separately from the same delimiter settings.
            _delimiters = ruleCopy.Delimeters.ToTokenSet();
            _keepSkippedLines = ruleCopy.Delimeters.KeepSkippedLines;
            _bAlwaysSurround = ruleCopy.Delimeters.AlwaysSurroundField;
        }

        public override ITargetDescriptor ResolveTarget(ProcessorContext processorContext, ITargetContainerDescriptor containerDescriptor, ISourceDescriptor sourceDescriptor)
        {
            // Only file containers can take CSV output; any other container kind, or null, makes
            // the method return null instead of throwing.
            var fileTarget = containerDescriptor as BaseTargetContainerFileDescriptor;
            if (fileTarget == null)
                return null;

            // The store is keyed by this processor and its ID string, and the lambda says how to
            // build the instance descriptor from the copied settings; the per-file path is kept
            // out of it.
            var instanceDescriptor = processorContext.Store.GetValue(this, ID.ToString(), () => new CSVTargetInstanceDescriptor
            {
                ProfileID = ID,
                ShaperID = ShaperID,
                UseSourceEncoding = _useSourceEncoding,
                Encoding = _fileEncoding,
                EncodingSpecific = _encodingSpecific,
                LineSeperator = _lineSeperator,
                CellSeperator = _cellSeperator,
                KeepSkippedLines = _keepSkippedLines,
                AlwaysSurround = _bAlwaysSurround,
                AppendExtraLine = _appendExtraLine,
                Tokens = _delimiters
            });
            // A new target descriptor is built on every call. If ResolveContainerShaper or
            // ResolveContainerLogger returns null, the null-conditional calls leave Shaper or
            // Logger null. sourceDescriptor is used only for resolving the logger.
            var descriptor = new CSVTargetDescriptor(fileTarget, instanceDescriptor, processorContext.ResolveTargetPath(containerDescriptor, _fileNameTemplate))
            {
                Shaper = processorContext.ResolveContainerShaper(ShaperID)?.CreateNamer(processorContext),
                Logger = processorContext.ResolveContainerLogger(LoggerID)?.ResolveTarget(processorContext, containerDescriptor, sourceDescriptor)
            };

            return descriptor;
        }
    }
}
