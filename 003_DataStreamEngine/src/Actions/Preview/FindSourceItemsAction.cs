/*
 * Lists the source descriptors that a job executor resolves for one source profile, as an async
 * action driven through a Monitor. Execute wraps the supplied JobExecutor in a new
 * ProcessorContext and passes it with ContainerProfile to ResolveSourceDescriptors. It copies
 * every descriptor into a list and stores that list as the result, setting the Processing message
 * before and Processed after.
 */
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Processors.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Actions.Preview
{
	[ExcludeFromCodeCoverage]
	public class FindSourceItemsParams
	{
		public JobExecutor ProcessorExecutor { get; set; }
		public ISourceProfile ContainerProfile { get; set; }
	}
	[ExcludeFromCodeCoverage]
	public class FindSourceItemsResult
	{
		public List<ISourceDescriptor> Result { get; set; }
	}
	[ExcludeFromCodeCoverage]
	public class FindSourceItemsAction : IAsynAction<FindSourceItemsParams, FindSourceItemsResult>
	{
		// *******************************************************
		public void Initialise(Monitor<FindSourceItemsParams, FindSourceItemsResult> monitor)
		{
		}
		public void Execute(Monitor<FindSourceItemsParams, FindSourceItemsResult> monitor)
		{
			List<ISourceDescriptor> lstItems = new List<ISourceDescriptor>();
			ProcessorContext processorContext = new ProcessorContext(monitor.Parameter.ProcessorExecutor);
			int intTotal = 0;

			monitor.SetMessageTemplate("Processing");
			// The profile and a fixed true flag go to the executor as given; an empty sequence
			// still gives an empty, non-null result list.
			foreach (ISourceDescriptor processorItem in monitor.Parameter.ProcessorExecutor.ResolveSourceDescriptors(processorContext, monitor.Parameter.ContainerProfile, true))
			{
				lstItems.Add(processorItem);
				intTotal++;
			}
			monitor.Result = new FindSourceItemsResult { Result = lstItems };

			monitor.SetMessageTemplate("Processed");
		}
		public void Abandon()
		{
		}
		// *******************************************************
	}
}
