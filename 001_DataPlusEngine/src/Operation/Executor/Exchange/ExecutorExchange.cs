/*
 * Turns an exchange definition into the source and target descriptors and the output column list
 * for one execution, and hands out the source and target objects that an executor reads from and
 * writes to. The constructor resolves delimiters through DelimeterHelper and passes the context's
 * profile resolver only when building the source. CreateSource and CreateTarget then delegate to
 * those stored descriptors.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataPlus.Engine.AsyncOperations.OperationExecution.Interface;
using DataPlus.Engine.AsyncOperations.OperationExecution.LogManagment.Interface;
using DataPlus.Engine.Exchange.Merge;
using DataPlus.Engine.Macro;
using DataPlus.Engine.Operation.Definition.Exchange;
using DataPlus.Engine.Operation.Executor.Shared;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;

namespace DataPlus.Engine.Operation.Executor.Exchange
{
    public class ExecutorExchange
    {
        readonly string _fileNameSource;
        readonly ISourceDescriptor _sourceDescriptorSource;
        readonly string _fileNameOutput;
        readonly ITargetDescriptor _targetDescriptor;

        readonly List<MergeColumn> _outputColumns;

        internal ExecutorExchange(OperationContext operationContext, DefinitionExchange ruleCopy )
        {
            // NOTES: these components all hold state that cannot be interchanged between executions.
            _fileNameSource = ruleCopy.FileNameSource;
            _sourceDescriptorSource = DelimeterHelper.CreateSourceDescriptor(
                ruleCopy.DelimitersSourceSource,
                ruleCopy.FileNameSource,
                operationContext.FuncResolveProfile);
            
            _fileNameOutput = ruleCopy.FileNameOutput;
            _targetDescriptor = DelimeterHelper.CreateTargetDescriptor(
                ruleCopy.DelimetersOutput,
                ruleCopy.FileNameOutput);
            
            // Takes the DataColumn of each output column definition into a new list, keeping the
            // definition order. TableHelper.AddColumns later clones these columns in this order to
            // build the target schema.
            _outputColumns =new List<MergeColumn>(ruleCopy.ColumnsOutput.Select(col=>col.DataColumn));

        }
        
        /// <summary>
        /// Both values come from the output file path: for a path like a/b/out.csv, TargetName is
        /// out.csv and TargetLocation is a/b.
        /// </summary>
        public string TargetName => Path.GetFileName(_fileNameOutput);
        public string TargetLocation => Path.GetDirectoryName(_fileNameOutput);

        public List<MergeColumn> OutputColumns => _outputColumns;


        public ISource CreateSource(ILogTarget logTarget)
        {
            return _sourceDescriptorSource.CreateSource(logTarget);
        }

        public ITarget CreateTarget(NameValueBagObject valueBag, ILogTarget logTarget)
        {
            return _targetDescriptor.CreateTarget(string.Empty, valueBag, logTarget);
        }

       
    }
}
