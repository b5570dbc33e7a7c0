/*
 * Lists the source containers that a job executor resolves, as an async action driven through a
 * Monitor. The caller supplies a JobExecutor in FindSourceContainersParams. Execute wraps it in a
 * new ProcessorContext, reads every container from ResolveSourceContainers into a list, and stores
 * that list in FindSourceContainersResult as the monitor's result. The Processing message is set
 * before this and Processed after.
 */
using DataStream.Engine.Job;
using DataStream.Engine.Job.Processors.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Actions.Preview
{
	[ExcludeFromCodeCoverage]
	public class FindSourceContainersParams
	{
		public JobExecutor ProcessorExecutor { get; set; }
	}
	[ExcludeFromCodeCoverage]
	public class FindSourceContainersResult
	{
		public List<ISourceContainer> Result { get; set; }
	}
	[ExcludeFromCodeCoverage]
	public class FindSourceContainersAction : IAsynAction<FindSourceContainersParams, FindSourceContainersResult>
	{
		// *******************************************************
		public void Initialise(Monitor<FindSourceContainersParams, FindSourceContainersResult> monitor)
		{
		}
		public void Execute(Monitor<FindSourceContainersParams, FindSourceContainersResult> monitor)
		{
			List<ISourceContainer> lstItems = new List<ISourceContainer>();
			ProcessorContext processorContext = new ProcessorContext(monitor.Parameter.ProcessorExecutor);
			int intTotal = 0;

			monitor.SetMessageTemplate("Processing");
			// An empty sequence still leaves an empty, non-null list as the result.
			foreach (ISourceContainer processorItem in monitor.Parameter.ProcessorExecutor.ResolveSourceContainers(processorContext))
			{
				lstItems.Add(processorItem);
				intTotal++;
			}
			monitor.Result = new FindSourceContainersResult { Result = lstItems };

			monitor.SetMessageTemplate("Processed");
		}
		public void Abandon()
		{
		}
		// *******************************************************
	}
}
