/*
 * Output container processor for a local directory. It keeps the rule's resolved path and
 * CreateDirectory flag and hands them to the output format as a DirectoryTargetContainer.
 * ResolveTargets yields at most one target for each source. DirectoryTargetContainer is the one
 * container kind the text-template format accepts.
 */
using System.Collections.Generic;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Instance.Container;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job.Processors.OutputContainer.Shared;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;

namespace DataStream.Engine.Job.Processors.OutputContainer.Containers
{
    public class ProcessorOutput_Directory : ProcessorOutput_Base, IOutputContainerFile
    {
        private readonly string _directoryPath;
        private readonly bool _createDirectory;

        public ProcessorOutput_Directory(RuleOutput_Directory ruleCopy) : base(ruleCopy)
        {
            // ResolvedPath is taken, not a raw path, and it is fixed for the life of this
            // processor.
            _directoryPath = ruleCopy.ResolvedPath;
            _createDirectory = ruleCopy.CreateDirectory;
        }

        public string DirectoryPath => _directoryPath;

        public bool CreateDirectory => _createDirectory;
        
        /// <summary>
        /// This iterator runs lazily, building a new descriptor each time it is enumerated, and
        /// yields nothing if the format returns null.
        /// </summary>
        public override IEnumerable<ITargetDescriptor> ResolveTargets(ProcessorContext processorContext, IOutputFormat processorFormat, ISourceDescriptor sourceDescriptor)
        {
            ITargetContainerDescriptor targetContainerDescriptor = CreateDescriptor(processorContext);

            ITargetDescriptor targetDescriptor = processorFormat.ResolveTarget(processorContext, targetContainerDescriptor, sourceDescriptor);

            if (targetDescriptor != null)
            {
                yield return targetDescriptor;
            }
        }

        public override ITargetContainerDescriptor CreateDescriptor(ProcessorContext processorContext)
        {
            DirectoryTargetContainer targetContainerDescriptor = new DirectoryTargetContainer();
            
            targetContainerDescriptor.ContainerID = ID;
            targetContainerDescriptor.DirectoryPath = DirectoryPath;
            // The CreateDirectory flag is only passed on here; acting on it is left to whatever
            // consumes the descriptor.
            targetContainerDescriptor.CreateDirectory = CreateDirectory;
            
            return targetContainerDescriptor;
        }
    }
}
