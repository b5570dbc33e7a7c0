/*
 * Carries a job executor into a find-target-containers step and returns the found output
 * containers; both types only hold data.
 */
using DataStream.Engine.Job;
using DataStream.Engine.Job.Processors.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Collections.Generic;

namespace DataStream.Engine.Actions.Preview
{
    public class FindTargetContainersParams
    {
        // processorexecutor
        public JobExecutor ProcessorExecutor { get; set; }
    }

    public class FindTargetContainersResult
    {
        public List<IOutputContainer> Result { get; set; }
    }
}
