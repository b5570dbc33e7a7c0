/*
 * Cuts a job's rules down to those that can run. It first drops every container, profile, format,
 * shaper and logger rule whose IsExecutable is false. It then drops source profiles, output
 * formats and loggers whose ContainerID no longer matches a remaining container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;

namespace DataStream.Engine.Job.Macro
{
    public static class JobCleanup
    {
        public static void CleanUp(this JobRules jobRules)
        {
            RemoveNotExecutable(jobRules);
            // This step must run second so that the children of a container removed for not being
            // executable are pruned as well.
            RemoveOrphaned(jobRules);
        }

        private static void RemoveNotExecutable(this JobRules jobRules)
        {
            jobRules.SourceContainers.Remove(rule => !rule.IsExecutable);
            jobRules.OutputContainers.Remove(rule => !rule.IsExecutable);
            jobRules.SourceProfiles.Remove(rule => !rule.IsExecutable);
            jobRules.OutputFormats.Remove(rule => !rule.IsExecutable);
            jobRules.OutputShapers.Remove(rule => !rule.IsExecutable);
            jobRules.OutputLoggers.Remove(rule => !rule.IsExecutable);
        }

        private static void RemoveOrphaned(this JobRules jobRules)
        {
            // The ID sets are built after filtering, so they hold only surviving containers and
            // give quick lookups for each rule.
            HashSet<Guid> sourceContainers = new HashSet<Guid>(jobRules.SourceContainers.Select(sel => sel.ID));
            HashSet<Guid> outputContainers = new HashSet<Guid>(jobRules.OutputContainers.Select(sel => sel.ID));

            jobRules.SourceProfiles.Remove(rule => !sourceContainers.Contains(rule.ContainerID));
            jobRules.OutputFormats.Remove(rule => !outputContainers.Contains(rule.ContainerID));
            jobRules.OutputLoggers.Remove(rule => !outputContainers.Contains(rule.ContainerID));
        }
    }
}
