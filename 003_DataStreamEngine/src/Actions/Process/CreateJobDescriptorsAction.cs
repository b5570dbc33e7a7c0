/*
 * Builds the source-to-target pairs a job will run. It walks the executor's resolved source
 * containers, then each container's source descriptors, then each descriptor's resolved targets.
 * Every pair and the pair count go on the monitor's result. Progress is reported once per source
 * container.
 */
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine.Job;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System;
using System.Collections.Generic;

namespace DataStream.Engine.Actions.Process
{
    /// <summary>
    /// Create Job Descriptors parameters
    /// </summary>
    public class CreateJobDescriptorsParams
    {
        // processorexecutor
        public JobExecutor ProcessorExecutor { get; set; }
    }

    /// <summary>
    /// The Create Job Descriptor tasks create results
    /// </summary>
    public class CreateJobDescriptorsResult
    {
        // descriptor list
        public List<DescriptorPair> DescriptorList { get; set; }

        // total tasks
        public int TotalTasks { get; set; }
    }

    /// <summary>
    /// Create Job Descriptors Action.....
    /// </summary>
    public class CreateJobDescriptorsAction : IAsynAction<CreateJobDescriptorsParams, CreateJobDescriptorsResult>
    {
        /// <summary>
        /// initialise
        /// </summary>
        public void Initialise(Monitor<CreateJobDescriptorsParams, CreateJobDescriptorsResult> monitor)
        {
        }

        /// <summary>
        /// Execute the action
        /// </summary>
        /// <param name="monitor"></param>
        public void Execute(Monitor<CreateJobDescriptorsParams, CreateJobDescriptorsResult> monitor)
        {
            List<DescriptorPair> descriptorPairs = new List<DescriptorPair>();
            // One context is created here and passed to every resolve call in the nested walk.
            ProcessorContext processorContext = new ProcessorContext(monitor.Parameter.ProcessorExecutor);

            int intValidSourceContainers = 0;
            int intResolvedTasks = 0;
            // The progress size is the executor's source profile count, while the position below
            // steps once per resolved source container.
            monitor.Initialise(monitor.Parameter.ProcessorExecutor.SourceProfileCount);
            monitor.SetMessageTemplate("Resolving job tasks <%TaskPosition%> of <%TaskSize%>");
            foreach (var sourceContainer in monitor.Parameter.ProcessorExecutor.ResolveSourceContainers(processorContext))
            {
                // The position is one-based: the first container reports 1 because the counter is
                // only incremented after all of that container's descriptors are walked.
                monitor.UpdateProgress(intValidSourceContainers + 1);
                foreach (ISourceDescriptor sourceDescriptor in monitor.Parameter.ProcessorExecutor.ResolveSourceDescriptors(processorContext, sourceContainer, false))
                {
                    // find all of these valid targets...
                    foreach (ITargetDescriptor targetDescriptor in monitor.Parameter.ProcessorExecutor.ResolveTargets(processorContext, sourceDescriptor))
                    {
                        // Each resolved target adds exactly one pair, so a descriptor with no
                        // targets adds nothing, and TotalTasks always equals the list's Count.
                        descriptorPairs.Add(new DescriptorPair(sourceDescriptor, targetDescriptor));
                        intResolvedTasks++;
                    }
                }

                // progress
                intValidSourceContainers++;
            }
            // The result is only set once every container has been walked, so an exception partway
            // through leaves it unset.
            monitor.Result = new CreateJobDescriptorsResult() { DescriptorList=descriptorPairs, TotalTasks = intResolvedTasks };
            monitor.SetMessageTemplate("Job tasks resolved");
        }

        public void Abandon()
        {
        }
    }
}
