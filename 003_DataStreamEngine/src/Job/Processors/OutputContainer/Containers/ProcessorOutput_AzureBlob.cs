/*
 * Output container processor for a blob storage target. At construction it takes the connection
 * string, container name and directory path from its rule. For each source, ResolveTargets wraps
 * them in an AzureBlobTargetContainer and asks the output format to turn it into a target. It
 * yields at most one target, and none when the format returns null for this kind of container.
 */
using System.Collections.Generic;
using System.IO;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Instance.Container;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job.Processors.OutputContainer.Shared;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;

namespace DataStream.Engine.Job.Processors.OutputContainer.Containers
{
    public class ProcessorOutput_AzureBlob : ProcessorOutput_Base, IOutputContainerFile
    {
        private string _connectionString;
        private string _containerName;
        private string _directoryPath;
        private readonly char[] _pathTrim = {Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar};

        /// <summary>
        /// Values are read from the rule once; reassigning the rule's properties afterwards does
        /// not change this processor.
        /// </summary>
        public ProcessorOutput_AzureBlob(RuleOutput_AzureBlob ruleCopy) : base(ruleCopy)
        {
            _connectionString = ruleCopy.ConnectionString;
            _containerName = ruleCopy.ContainerName;
            _directoryPath = ruleCopy.DirectoryPath;
        }

        public string ConnectionString => _connectionString;

        public string ContainerName => _containerName;

        public string DirectoryPath => _directoryPath;

        /// <summary>
        /// As an iterator this runs only when enumerated, and each enumeration builds a fresh
        /// container descriptor and calls the format again.
        /// </summary>
        public override IEnumerable<ITargetDescriptor> ResolveTargets(ProcessorContext processorContext, IOutputFormat processorFormat, ISourceDescriptor sourceDescriptor)
        {
            ITargetContainerDescriptor targetContainerDescriptor = CreateDescriptor(processorContext);

            ITargetDescriptor targetDescriptor = processorFormat.ResolveTarget(processorContext, targetContainerDescriptor, sourceDescriptor);

            // A null from the format means it cannot write into this container kind, so the
            // sequence stays empty.
            if (targetDescriptor != null)
            {
                yield return targetDescriptor;
            }
        }

        public override ITargetContainerDescriptor CreateDescriptor(ProcessorContext processorContext)
        {
            AzureBlobTargetContainer targetContainerDescriptor = new AzureBlobTargetContainer();

            // ContainerID carries this processor's ID, the value that formats and loggers are
            // matched against through their ContainerID.
            targetContainerDescriptor.ContainerID = ID;
            targetContainerDescriptor.ConnectionString = ConnectionString;
            targetContainerDescriptor.ContainerName = ContainerName;
            targetContainerDescriptor.DirectoryPath = DirectoryPath;

            return targetContainerDescriptor;
        }
    }
}
