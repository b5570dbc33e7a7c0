/*
 * Output container processor for a database server target. It holds the server, database,
 * integrated-security flag and credentials from its rule and exposes them as a
 * SQLServerTargetContainer. Unlike the blob and directory processors, it does not implement
 * IOutputContainerFile. ResolveTargets yields at most one target, and none when the format returns
 * null for this container.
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
    public class ProcessorOutput_SQLServer : ProcessorOutput_Base
    {
        private readonly string _serverName;
        private readonly string _dataBaseName;
        private readonly bool _useIntegratedSecurity;
        private readonly string _userName;
        private readonly string _userPassword;

        /// <summary>
        /// All five fields are readonly and set once here from the rule.
        /// </summary>
        public ProcessorOutput_SQLServer(RuleOutput_SQLServer ruleCopy) : base(ruleCopy)
        {
            _serverName = ruleCopy.ServerName;
            _dataBaseName = ruleCopy.DataBaseName;
            _useIntegratedSecurity = ruleCopy.UseIntegratedSecurity;
            // UserName and UserPassword are copied whatever UseIntegratedSecurity says; choosing
            // between them is left to the descriptor's consumer.
            _userName = ruleCopy.UserName;
            _userPassword = ruleCopy.UserPassword;
        }

        public string ServerName => _serverName;

        public string DataBaseName => _dataBaseName;

        public bool UseIntegratedSecurity => _useIntegratedSecurity;

        public string UserName => _userName;

        public string UserPassword => _userPassword;

        /// <summary>
        /// This iterator runs lazily and builds a fresh descriptor on each enumeration.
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
            SQLServerTargetContainer targetContainerDescriptor = new SQLServerTargetContainer();

            // ContainerID ties the descriptor to this processor's ID so that formats and loggers
            // can match it.
            targetContainerDescriptor.ContainerID = ID;
            targetContainerDescriptor.ServerName = ServerName;
            targetContainerDescriptor.DataBaseName = DataBaseName;
            targetContainerDescriptor.UseIntegratedSecurity = UseIntegratedSecurity;
            targetContainerDescriptor.UserName = UserName;
            targetContainerDescriptor.UserPassword = UserPassword;

            return targetContainerDescriptor;
        }
    }
}
