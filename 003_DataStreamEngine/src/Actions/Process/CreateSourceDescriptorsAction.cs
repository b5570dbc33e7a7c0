/*
 * Pairs a caller-supplied list of source descriptors with the targets the executor resolves for
 * each, and can cap how many pairs are kept. No source containers are resolved here, and progress
 * steps once per descriptor. TotalTasks counts every resolved pair, including pairs dropped by the
 * cap, so the caller can see how many exist beyond the kept list.
 */
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Processors.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataStream.Engine.Actions.Process
{
    /// <summary>
    /// Create Source Descriptors parameters
    /// </summary>
    public class CreateSourceDescriptorsParams
    {
        // processorexecutor
        public JobExecutor ProcessorExecutor { get; set; }
        
        // source descriptors
        public List<ISourceDescriptor> SourceDescriptors { get; set; }

        // maximum number of tasks
        public int? MaximumTasks { get; set; } = null;
    }

    /// <summary>
    /// The Source Descriptors tasks create results
    /// </summary>
    public class CreateSourceDescriptorsResult
    {
        // descriptor list
        public List<DescriptorPair> DescriptorList { get; set; }

        // total tasks
        public int TotalTasks { get; set; }
    }

    // Create Source Descriptors action
    public class CreateSourceDescriptorsAction : IAsynAction<CreateSourceDescriptorsParams, CreateSourceDescriptorsResult>
    {
        /// <summary>
        /// initialise
        /// </summary>
        public void Initialise(Monitor<CreateSourceDescriptorsParams, CreateSourceDescriptorsResult> monitor)
        {
        }

        /// <summary>
        /// Execute the action
        /// </summary>
        /// <param name="monitor"></param>
        public void Execute(Monitor<CreateSourceDescriptorsParams, CreateSourceDescriptorsResult> monitor)
        {
            List<DescriptorPair> descriptorPairs = new List<DescriptorPair>();
            ProcessorContext processorContext = new ProcessorContext(monitor.Parameter.ProcessorExecutor);

            int intValidSourceContainers = 0;
            int intResolvedTasks = 0;
            // SourceDescriptors must be non-null, because its Count becomes the progress size.
            monitor.Initialise(monitor.Parameter.SourceDescriptors.Count);
            monitor.SetMessageTemplate("Resolving source tasks <%TaskPosition%> of <%TaskSize%>");
            foreach (ISourceDescriptor sourceDescriptor in monitor.Parameter.SourceDescriptors)
            {
                // The position is one-based; the counter is only incremented after the
                // descriptor's targets are processed.
                monitor.UpdateProgress(intValidSourceContainers + 1);
                // find all of these valid targets and add descriptors...
                foreach (ITargetDescriptor targetDescriptor in monitor.Parameter.ProcessorExecutor.ResolveTargets(processorContext, sourceDescriptor))
                {
                    // If MaximumTasks is 2 and five targets resolve, only the first two pairs are
                    // kept and TotalTasks ends at 5. A null limit keeps every pair. A limit of 0
                    // or less keeps none, since 0 < 0 is false.
                    if (monitor.Parameter.MaximumTasks==null || descriptorPairs.Count < monitor.Parameter.MaximumTasks)
                    {
                        descriptorPairs.Add(new DescriptorPair(sourceDescriptor, targetDescriptor));
                    }
                    // increment always
                    intResolvedTasks++;
                }

                // progress
                intValidSourceContainers++;
            }
            // When a limit is set, DescriptorList.Count never exceeds MaximumTasks, while
            // TotalTasks can be larger.
            monitor.Result = new CreateSourceDescriptorsResult() { DescriptorList=descriptorPairs, TotalTasks = intResolvedTasks };
            monitor.SetMessageTemplate("Job tasks resolved");
        }

        public void Abandon()
        {
        }
    }
}
