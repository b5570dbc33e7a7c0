using System;
using System.Collections.Generic;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Actions.Preview;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Processors.Interface;
using System.Threading.Tasks;
using DataApp.Shared.Engine.FormatList;
using DataStream.Engine.Job.Interface;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;

namespace DataPlus.Tests.DataStreamEngine
{
    /// <summary>
    /// Starts an action the way a caller does and waits for its result.
    /// </summary>
    internal static class ActionRunner
    {
        public static TResult Run<TAction, TParam, TResult>(TParam parameter)
            where TAction : IAsynAction<TParam, TResult>, new()
        {
            TaskCompletionSource<ITracker<TResult>> done = new TaskCompletionSource<ITracker<TResult>>();
            Messenger.Start<TAction, TParam, TResult>(parameter, tracker => done.SetResult(tracker));
            if (!done.Task.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException(typeof(TAction).Name);
            return done.Task.Result.Result;
        }

        /// <summary>
        /// the source items of every container and profile, found the way a caller finds them
        /// </summary>
        public static List<ISourceDescriptor> FindSources(JobExecutor executor)
        {
            List<ISourceDescriptor> items = new List<ISourceDescriptor>();
            foreach (ISourceContainer container in Run<FindSourceContainersAction, FindSourceContainersParams, FindSourceContainersResult>(
                new FindSourceContainersParams { ProcessorExecutor = executor }).Result)
            {
                foreach (ISourceProfile profile in Run<FindSourceProfilesAction, FindSourceProfilesParams, FindSourceProfilesResult>(
                    new FindSourceProfilesParams { ProcessorExecutor = executor, SourceContainer = container }).Result)
                {
                    items.AddRange(Run<FindSourceItemsAction, FindSourceItemsParams, FindSourceItemsResult>(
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
