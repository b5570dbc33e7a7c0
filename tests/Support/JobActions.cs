using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.FormatList;
using DataStream.Engine.Actions.Preview;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.Engine.Job.Rules.SourceProfile.Profiles;

namespace DataPlus.Tests.Support
{
    /// <summary>
    /// Jobs made the way a caller makes them, and their source items found through the source actions.
    /// </summary>
    internal static class JobActions
    {
        /// <summary>
        /// azurite, started by the test command
        /// </summary>
        public const string Azurite = "UseDevelopmentStorage=true";

        /// <summary>
        /// a password as a job holds it
        /// </summary>
        public static readonly string Password = Convert.ToBase64String(Encoding.UTF8.GetBytes("secret"));

        /// <summary>
        /// a job over the folder's csv files, its first output the folder's "out" directory
        /// </summary>
        public static JobRules MakeJob(string folder)
        {
            JobRules job = JobRules.CreateNew();
            RuleSource_Directory source = new RuleSource_Directory { DirectoryPath = folder };
            job.SourceContainers.Add(source);
            RuleProfile_CSV csv = new RuleProfile_CSV { ContainerID = source.ID };
            // Only files matching "*.csv" become source items.
            csv.TextFile.FileNameFilter = "*.csv";
            job.SourceProfiles.Add(csv);
            // The "out" directory does not exist in a new folder, so it must be created.
            job.OutputContainers.Add(new RuleOutput_Directory { ExternalID = "OUT", DirectoryPath = Path.Combine(folder, "out"), CreateDirectory = true });
            return job;
        }

        /// <summary>
        /// the source items of every container and profile, by the profile's external ID
        /// </summary>
        public static Dictionary<string, List<ISourceDescriptor>> FindSources(JobExecutor executor)
        {
            Dictionary<string, List<ISourceDescriptor>> items = new Dictionary<string, List<ISourceDescriptor>>();
            foreach (ISourceContainer container in ActionRunner.Run<FindSourceContainersAction, FindSourceContainersParams, FindSourceContainersResult>(
                new FindSourceContainersParams { ProcessorExecutor = executor }).Result)
            {
                foreach (ISourceProfile profile in ActionRunner.Run<FindSourceProfilesAction, FindSourceProfilesParams, FindSourceProfilesResult>(
                    new FindSourceProfilesParams { ProcessorExecutor = executor, SourceContainer = container }).Result)
                {
                    // A profile with the same external ID in a later container replaces the
                    // earlier entry.
                    items[profile.ExternalID] = ActionRunner.Run<FindSourceItemsAction, FindSourceItemsParams, FindSourceItemsResult>(
                        new FindSourceItemsParams { ProcessorExecutor = executor, ContainerProfile = profile }).Result;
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
        /// <summary>
        /// The comparison is exact: "CSV" or ".csv" gets null, as does any other extension. The
        /// profile reads a header row, ';' separators and fields quoted with '.
        /// </summary>
        public Func<string, DataProfile> ResolveProfile => extension =>
            extension == "csv" ? new DataProfile { FirstRowHeader = true, FieldSeparate = ";", FieldOpen = "'", FieldClose = "'" } : null;
    }
}
