/*
 * Lists the output containers a job executor resolves, as an async action driven through a
 * Monitor. Execute builds a ProcessorContext from the supplied executor, copies every container
 * from ResolveOutputContainers into a list, and publishes it as the result between the Processing
 * and Processed messages.
 */
using DataStream.Engine.Job.Processors.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Actions.Preview
{
	[ExcludeFromCodeCoverage]
	public class FindTargetContainersAction : IAsynAction<FindTargetContainersParams, FindTargetContainersResult>
	{
		// *******************************************************
		public void Initialise(Monitor<FindTargetContainersParams, FindTargetContainersResult> monitor)
		{
		}
		public void Execute(Monitor<FindTargetContainersParams, FindTargetContainersResult> monitor)
		{
			List<IOutputContainer> lstItems = new List<IOutputContainer>();
			// Qualified as Job.ProcessorContext because this file has no using directive for that
			// namespace.
			Job.ProcessorContext processorContext = new Job.ProcessorContext(monitor.Parameter.ProcessorExecutor);
			int intTotal = 0;

			monitor.SetMessageTemplate("Processing");
			foreach (IOutputContainer processorItem in monitor.Parameter.ProcessorExecutor.ResolveOutputContainers(processorContext))
			{
				lstItems.Add(processorItem);
				intTotal++;
			}
			monitor.Result = new FindTargetContainersResult { Result = lstItems };

			monitor.SetMessageTemplate("Processed");
		}
		public void Abandon()
		{
		}
		// *******************************************************
	}
}
