using System;
using System.Collections.Generic;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Actions.Preview;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Processors.Interface;
using DataApp.Shared.Engine.FormatList;
using DataStream.Engine.Job.Interface;
using DataPlus.Tests.Support;

namespace DataPlus.Tests.DataStreamEngine
{
    /// <summary>
    /// The job's source items, found through the source actions.
    /// </summary>
    internal static class JobActions
    {
        /// <summary>
        /// the source items of every container and profile, found the way a caller finds them
        /// </summary>
        public static List<ISourceDescriptor> FindSources(JobExecutor executor)
        {
            List<ISourceDescriptor> items = new List<ISourceDescriptor>();
            foreach (ISourceContainer container in ActionRunner.Run<FindSourceContainersAction, FindSourceContainersParams, FindSourceContainersResult>(
                new FindSourceContainersParams { ProcessorExecutor = executor }).Result)
            {
                foreach (ISourceProfile profile in ActionRunner.Run<FindSourceProfilesAction, FindSourceProfilesParams, FindSourceProfilesResult>(
                    new FindSourceProfilesParams { ProcessorExecutor = executor, SourceContainer = container }).Result)
                {
                    items.AddRange(ActionRunner.Run<FindSourceItemsAction, FindSourceItemsParams, FindSourceItemsResult>(
                        new FindSourceItemsParams { ProcessorExecutor = executor, ContainerProfile = profile }).Result);
                }
            }
            return items;
        }
    }

    /// <summary>
    /// The caller's environment: a data profile for .csv files only.
    /// </summary>
    internal class TestEnvironment : IJobEnvironment
    {
        public Func<string, DataProfile> ResolveProfile => extension =>
            extension == "csv" ? new DataProfile { FirstRowHeader = true, FieldSeparate = ";", FieldOpen = "'", FieldClose = "'" } : null;
    }
}
