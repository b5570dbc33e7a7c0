/*
 * Output format processor for XML files. At construction it captures the file name template, the
 * encoding and line-break settings, and the table name, record name and field-attribute flag.
 * ResolveTarget accepts any file-style container and gets this processor's instance descriptor
 * from the context store. It then returns an XMLTargetDescriptor with a path from the file name
 * template, an optional shaper namer and an optional logger target.
 */
using System.Text;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Common;
using DataApp.Shared.Engine.Exchange.Target.Descriptor;
using DataApp.Shared.Engine.Exchange.Target.Instance.Target;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Processors.OutputFormat.Shared;
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using static WelmeLio.Core.Text.Extensions.LineBreak;
using static WelmeLio.Core.Text.TextFile.TextFileEncoding;

namespace DataStream.Engine.Job.Processors.OutputFormat.Formatters
{
    public class ProcessorFormat_XML : ProcessorFormat_Base
    {
        private readonly string _fileNameTemplate;
            
        private readonly bool _useSourceEncoding;
        private readonly EncodingSupported _fileEncoding;
        private readonly string _encodingSpecific;
        private Format _lineSeperator;
        private bool _appendExtraLine;

        private readonly string _tableName;
        private readonly string _recordName;
        private readonly bool _fieldsAsAttributes;

        public ProcessorFormat_XML(RuleFormat_XML ruleCopy) : base(ruleCopy)
        {
            _fileNameTemplate = ruleCopy.FileNameTemplate;
            
            _useSourceEncoding = ruleCopy.TextFile.UseSourceEncoding;
            _fileEncoding = ruleCopy.TextFile.Encoding;
            _encodingSpecific = ruleCopy.TextFile.EncodingSpecific;
            _lineSeperator = ruleCopy.TextFile.LineSeperator;
            _appendExtraLine = ruleCopy.TextFile.AppendExtraLine;

            // TableName, RecordName and FieldsAsAttributes are read once here and passed unchanged
            // into the instance descriptor.
            _tableName = ruleCopy.TableName;
            _recordName = ruleCopy.RecordName;
            _fieldsAsAttributes = ruleCopy.FieldsAsAttributes;
        }

        public override ITargetDescriptor ResolveTarget(ProcessorContext processorContext, ITargetContainerDescriptor containerDescriptor, ISourceDescriptor sourceDescriptor)
        {

            // A container that is not a BaseTargetContainerFileDescriptor gets null, so the
            // container processor yields nothing for this format.
            if (!(containerDescriptor is BaseTargetContainerFileDescriptor targetContainerFileDescriptor))
            {
                return null;
            }
            
            // The key is this processor plus its ID string. The factory lambda alone fills the XML
            // and text settings of the descriptor that every target from this processor uses.
            XMLTargetInstanceDescriptor targetInstanceDescriptor =

                processorContext.Store.GetValue(this, ID.ToString(), 
                    
                    () => new XMLTargetInstanceDescriptor
                          {
                              ProfileID = ID,
                              ShaperID = ShaperID,
                              
                              UseSourceEncoding = _useSourceEncoding,
                              Encoding = _fileEncoding,
                              EncodingSpecific = _encodingSpecific,
                              LineSeperator = _lineSeperator,
                              AppendExtraLine = _appendExtraLine,
                              
                              TableName = _tableName,
                              RecordName = _recordName,
                              FieldsAsAttributes = _fieldsAsAttributes
                          }
                );

            // The target path comes from the container and _fileNameTemplate. The logger is
            // resolved against the same container and source. A missing shaper or logger leaves
            // its property null.
            XMLTargetDescriptor targetDescriptor = new XMLTargetDescriptor(targetContainerFileDescriptor, targetInstanceDescriptor,
                    
                processorContext.ResolveTargetPath(containerDescriptor, _fileNameTemplate ))
                {
                    Shaper = processorContext.ResolveContainerShaper(ShaperID)?.CreateNamer(processorContext),
                    Logger = processorContext.ResolveContainerLogger(LoggerID)?.ResolveTarget(processorContext, containerDescriptor, sourceDescriptor)
                };

            return targetDescriptor;
        }
    }
}
