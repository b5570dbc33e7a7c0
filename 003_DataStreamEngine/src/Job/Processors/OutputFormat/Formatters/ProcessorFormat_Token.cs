/*
 * Output format processor for token-based text files. At construction it fixes the file name
 * template, the encoding and line-break settings and a TokenSet built from its rule. ResolveTarget
 * accepts any file-style container, not only directories. It shares an instance descriptor through
 * the context store and returns a TokenTargetDescriptor with a resolved path, an optional shaper
 * namer and an optional logger target.
 */
using System.Text;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Common;
using DataApp.Shared.Engine.Exchange.Target.Descriptor;
using DataApp.Shared.Engine.Exchange.Target.Instance.Target;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Processors.OutputFormat.Shared;
using DataStream.Engine.Job.Rules;
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using static WelmeLio.Core.Text.Extensions.LineBreak;
using static WelmeLio.Core.Text.TextFile.TextFileEncoding;
using WelmeLio.Core.TextTable.Shared;

namespace DataStream.Engine.Job.Processors.OutputFormat.Formatters
{
    public class ProcessorFormat_Token : ProcessorFormat_Base
    {
        private readonly string _fileNameTemplate;

        private readonly bool _useSourceEncoding;
        private readonly EncodingSupported _fileEncoding;
        private readonly string _encodingSpecific;
        private Format _lineSeperator;
        private bool _appendExtraLine;
        
        private readonly TokenSet _tokens;

        public ProcessorFormat_Token(RuleFormat_Token ruleCopy) : base(ruleCopy)
        {
            _fileNameTemplate = ruleCopy.FileNameTemplate;
            
            _useSourceEncoding = ruleCopy.TextFile.UseSourceEncoding;
            _fileEncoding = ruleCopy.TextFile.Encoding;
            _encodingSpecific = ruleCopy.TextFile.EncodingSpecific;
            _lineSeperator = ruleCopy.TextFile.LineSeperator;
            _appendExtraLine = ruleCopy.TextFile.AppendExtraLine;

            // The tokens are built once at construction, not each time a target is resolved.
            _tokens = ruleCopy.CreateTokens();
        }

        public override ITargetDescriptor ResolveTarget(ProcessorContext processorContext, ITargetContainerDescriptor containerDescriptor, ISourceDescriptor sourceDescriptor)
        {

            // Any container deriving from BaseTargetContainerFileDescriptor is accepted. Anything
            // else returns null, and the container yields no target.
            if (!(containerDescriptor is BaseTargetContainerFileDescriptor targetContainerFileDescriptor))
            {
                return null;
            }
            
            // The store lookup uses this processor and its ID as the key. The lambda is the only
            // place the Tokens and text settings are put into the instance descriptor.
            TokenTargetInstanceDescriptor targetInstanceDescriptor =

                processorContext.Store.GetValue(this, ID.ToString(), 
                    
                    () => new TokenTargetInstanceDescriptor
                          {
                              ProfileID = ID,
                              ShaperID = ShaperID,
                              
                              UseSourceEncoding = _useSourceEncoding,
                              Encoding = _fileEncoding,
                              EncodingSpecific = _encodingSpecific,
                              LineSeperator = _lineSeperator,
                              AppendExtraLine = _appendExtraLine,
                              
                              Tokens = _tokens
                          }
                );

            // The path is resolved from the container and _fileNameTemplate. A shaper or logger
            // that does not resolve leaves that property null instead of failing.
            TokenTargetDescriptor targetDescriptor = new TokenTargetDescriptor(targetContainerFileDescriptor, targetInstanceDescriptor,
                    
                processorContext.ResolveTargetPath(containerDescriptor, _fileNameTemplate ))
                {
                    Shaper = processorContext.ResolveContainerShaper(ShaperID)?.CreateNamer(processorContext),
                    Logger = processorContext.ResolveContainerLogger(LoggerID)?.ResolveTarget(processorContext, containerDescriptor, sourceDescriptor)
                };

            return targetDescriptor;
        }
    }
}
