/*
 * Output format processor for template-driven text files. At construction it keeps the file name
 * template, the encoding and line-break settings, the template text and the script dialect.
 * ResolveTarget accepts only a DirectoryTargetContainer and gets a shared instance descriptor for
 * this processor from the context store. It then builds a TextTemplateTargetDescriptor with a path
 * from the file name template, an optional shaper namer and an optional logger target.
 */
using System.Text;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Descriptor;
using DataApp.Shared.Engine.Exchange.Target.Instance.Container;
using DataApp.Shared.Engine.Exchange.Target.Instance.Target;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataApp.Shared.Engine.Scripting.Constant;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Processors.OutputFormat.Shared;
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using static WelmeLio.Core.Text.Extensions.LineBreak;
using static WelmeLio.Core.Text.TextFile.TextFileEncoding;

namespace DataStream.Engine.Job.Processors.OutputFormat.Formatters
{
    public class ProcessorFormat_TextTemplate : ProcessorFormat_Base
    {
        private readonly string _fileNameTemplate;
            
        private readonly bool _useSourceEncoding;
        private readonly EncodingSupported _fileEncoding;
        private readonly string _encodingSpecific;
        private Format _lineSeperator;
        private bool _appendExtraLine;

        private readonly string _textTemplate;

        private ScriptDialect _scriptDialect;

        /// <summary>
        /// The TextFile group on the rule supplies all five text settings; they are read once here.
        /// </summary>
        public ProcessorFormat_TextTemplate(RuleFormat_TextTemplate ruleCopy) : base(ruleCopy)
        {
            _fileNameTemplate = ruleCopy.FileNameTemplate;
            
            _useSourceEncoding = ruleCopy.TextFile.UseSourceEncoding;
            _fileEncoding = ruleCopy.TextFile.Encoding;
            _encodingSpecific = ruleCopy.TextFile.EncodingSpecific;
            _lineSeperator = ruleCopy.TextFile.LineSeperator;
            _appendExtraLine = ruleCopy.TextFile.AppendExtraLine;
            
            _textTemplate = ruleCopy.TextTemplate;

            _scriptDialect = ruleCopy.ScriptDialect;
        }

        public override ITargetDescriptor ResolveTarget(ProcessorContext processorContext, ITargetContainerDescriptor containerDescriptor, ISourceDescriptor sourceDescriptor)
        {

            // Only directory containers pass; the Token and XML formats accept any
            // BaseTargetContainerFileDescriptor. A null return tells the container processor to
            // yield no target.
            if (!(containerDescriptor is DirectoryTargetContainer directoryTargetContainer))
            {
                return null;
            }

            // The store is keyed by this processor and its ID string and given a factory. The
            // lambda is the only place the instance descriptor is filled, so every target built
            // here uses whatever descriptor the store returns for that key.
            TextTemplateTargetInstanceDescriptor targetInstanceDescriptor =

                processorContext.Store.GetValue(this, ID.ToString(), 
                    
                    () => new TextTemplateTargetInstanceDescriptor
                          {
                              ProfileID = ID,
                              ShaperID = ShaperID,
                              
                              UseSourceEncoding = _useSourceEncoding,
                              Encoding = _fileEncoding,
                              EncodingSpecific = _encodingSpecific,
                              LineSeperator = _lineSeperator,
                              AppendExtraLine = _appendExtraLine,
                              
                              TextTemplate = _textTemplate,
                              ScriptDialect = _scriptDialect
                          }
                );
            
            // The path comes from the container and _fileNameTemplate. The null-conditional calls
            // leave Shaper or Logger null when no shaper or logger resolves. The logger is
            // resolved against the same container and source as this target.
            TextTemplateTargetDescriptor targetDescriptor = new TextTemplateTargetDescriptor(directoryTargetContainer, targetInstanceDescriptor,
                    
                processorContext.ResolveTargetPath(containerDescriptor, _fileNameTemplate ))
                {
                    Shaper = processorContext.ResolveContainerShaper(ShaperID)?.CreateNamer(processorContext),
                    Logger = processorContext.ResolveContainerLogger(LoggerID)?.ResolveTarget(processorContext, containerDescriptor, sourceDescriptor)
                };

            return targetDescriptor;
        }
    }
}
