using DataStream.Engine.Job;
using DataStream.Engine.Job.Processors.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Collections.Generic;

namespace DataStream.Engine.Actions.Preview
{
    /// <summary>
    /// Find Target Formats parameters
    /// </summary>
    public class FindTargetFormatsParams
    {
        // processorexecutor
        public JobExecutor ProcessorExecutor { get; set; }

        // target container to check formats for
        public IOutputContainer TargetContainer { get; set; }
    }

    /// <summary>
    /// The FindTargetFormats results
    /// </summary>
    public class FindTargetFormatsResult
    {
        public List<IOutputFormat> Result { get; set; }
    }

    /// <summary>
    /// Action to find the output formats for a given target container
    /// </summary>
    public class FindTargetFormatsAction : IAsynAction<FindTargetFormatsParams, FindTargetFormatsResult>
    {
        /// <summary>
        /// initialise
        /// </summary>
        public void Initialise(Monitor<FindTargetFormatsParams, FindTargetFormatsResult> monitor)
        {
        }

        /// <summary>
        /// Execute the action
        /// </summary>
        /// <param name="monitor"></param>
        public void Execute(Monitor<FindTargetFormatsParams, FindTargetFormatsResult> monitor)
        {
            List<IOutputFormat> outputFormats = new List<IOutputFormat>();
            // The context is built from the same executor that resolves the formats.
            ProcessorContext processorContext = new ProcessorContext(monitor.Parameter.ProcessorExecutor);

            int intValidOutputFormats = 0;
            monitor.SetMessageTemplate("Processing");
            // The resolved sequence is read fully here, so the result holds a filled list. An
            // empty list means no format was resolved for the container.
            foreach (IOutputFormat outputFormat in monitor.Parameter.ProcessorExecutor.ResolveOutputFormats(processorContext, monitor.Parameter.TargetContainer))
            {
                outputFormats.Add(outputFormat);
                intValidOutputFormats++;
            }
            // The result is set before the final message, so it is in place once "Processed"
            // appears.
            monitor.Result = new FindTargetFormatsResult() { Result = outputFormats };
            monitor.SetMessageTemplate("Processed");
        }

        public void Abandon()
        {
        }
    }
}
