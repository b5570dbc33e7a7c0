/*
 * Lists the target descriptors a job executor resolves for one source descriptor and output
 * format, as an async action driven through a Monitor. Execute resolves targets only when a source
 * descriptor is given. It always echoes that descriptor back in the result beside the list, so the
 * caller can pair the targets with the source it asked about.
 */
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Processors.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Actions.Preview
{
	[ExcludeFromCodeCoverage]
	public class FindTargetItemsParams
	{
		public JobExecutor ProcessorExecutor { get; set; }
		public ISourceDescriptor SourceDescriptor { get; set; }
		public IOutputFormat OutputFormat { get; set; }
	}
	[ExcludeFromCodeCoverage]
	public class FindTargetItemsResult
	{
		/// <summary>
		/// Copy of the request's SourceDescriptor, null when none was given.
		/// </summary>
		public ISourceDescriptor SourceDescriptor { get; set; }
		public List<ITargetDescriptor> Result { get; set; }
	}
	[ExcludeFromCodeCoverage]
	public class FindTargetItemsAction : IAsynAction<FindTargetItemsParams, FindTargetItemsResult>
	{
		// *******************************************************
		public void Initialise(Monitor<FindTargetItemsParams, FindTargetItemsResult> monitor)
		{
		}
		public void Execute(Monitor<FindTargetItemsParams, FindTargetItemsResult> monitor)
		{
			List<ITargetDescriptor> lstItems = new List<ITargetDescriptor>();
			int intTotal = 0;

			monitor.SetMessageTemplate("Processing");
			// With no source descriptor the executor is not called and the result holds an empty
			// list.
			if (monitor.Parameter.SourceDescriptor != null)
			{
				ProcessorContext processorContext = new ProcessorContext(monitor.Parameter.ProcessorExecutor);
				// The executor takes the source descriptor before the format, the reverse of the
				// argument order in IOutputContainer.ResolveTargets.
				foreach (ITargetDescriptor processorItem in monitor.Parameter.ProcessorExecutor.ResolveTargets(processorContext, monitor.Parameter.SourceDescriptor, monitor.Parameter.OutputFormat))
				{
					lstItems.Add(processorItem);
					intTotal++;
				}
			}
			monitor.Result = new FindTargetItemsResult { SourceDescriptor = monitor.Parameter.SourceDescriptor, Result = lstItems };

			monitor.SetMessageTemplate("Processed");
		}
		public void Abandon()
		{
		}
		// *******************************************************
	}
}
