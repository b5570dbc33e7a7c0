/*
 * Lists the source profiles that a job executor resolves for one source container, as an async
 * action driven through a Monitor. Execute wraps the supplied JobExecutor in a new
 * ProcessorContext and passes it with SourceContainer to ResolveSourceProfiles. It copies each
 * profile into a list and stores that list as the result between the Processing and Processed
 * messages.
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
	public class FindSourceProfilesParams
	{
		public JobExecutor ProcessorExecutor { get; set; }
		public ISourceContainer SourceContainer { get; set; }
	}
	[ExcludeFromCodeCoverage]
	public class FindSourceProfilesResult
	{
		public List<ISourceProfile> Result { get; set; }
	}
	[ExcludeFromCodeCoverage]
	public class FindSourceProfilesAction : IAsynAction<FindSourceProfilesParams, FindSourceProfilesResult>
	{
		// *******************************************************
		public void Initialise(Monitor<FindSourceProfilesParams, FindSourceProfilesResult> monitor)
		{
		}
		public void Execute(Monitor<FindSourceProfilesParams, FindSourceProfilesResult> monitor)
		{
			List<ISourceProfile> lstItems = new List<ISourceProfile>();
			ProcessorContext processorContext = new ProcessorContext(monitor.Parameter.ProcessorExecutor);
			int intTotal = 0;

			monitor.SetMessageTemplate("Processing");
			// SourceContainer is handed to the executor as given; an empty sequence still leaves
			// an empty, non-null result list.
			foreach (ISourceProfile processorItem in monitor.Parameter.ProcessorExecutor.ResolveSourceProfiles(processorContext, monitor.Parameter.SourceContainer))
			{
				lstItems.Add(processorItem);
				intTotal++;
			}
			monitor.Result = new FindSourceProfilesResult { Result = lstItems };

			monitor.SetMessageTemplate("Processed");
		}
		public void Abandon()
		{
		}
		// *******************************************************
	}
}
