using System;
using System.Collections.Generic;
using System.Linq;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;

namespace DataStream.Engine.Job.Macro
{
    public static class JobCleanup
    {
        public static void CleanUp(this JobRules dataCleaner)
        {
            RemoveNotExecutable(dataCleaner);
            RemoveOrphaned(dataCleaner);
        }

        private static void RemoveNotExecutable(this JobRules dataCleaner)
        {
            dataCleaner.SourceContainers.Remove(rule => !rule.IsExecutable);
            dataCleaner.OutputContainers.Remove(rule => !rule.IsExecutable);
            dataCleaner.SourceProfiles.Remove(rule => !rule.IsExecutable);
            dataCleaner.OutputFormats.Remove(rule => !rule.IsExecutable);
            dataCleaner.OutputShapers.Remove(rule => !rule.IsExecutable);
            dataCleaner.OutputLoggers.Remove(rule => !rule.IsExecutable);
        }

        private static void RemoveOrphaned(this JobRules dataCleaner)
        {
            HashSet<Guid> sourceContainers = new HashSet<Guid>(dataCleaner.SourceContainers.Select(sel => sel.ID));
            HashSet<Guid> outputContainers = new HashSet<Guid>(dataCleaner.OutputContainers.Select(sel => sel.ID));

            dataCleaner.SourceProfiles.Remove(rule => !sourceContainers.Contains(rule.ContainerID));
            dataCleaner.OutputFormats.Remove(rule => !outputContainers.Contains(rule.ContainerID));
            dataCleaner.OutputLoggers.Remove(rule => !outputContainers.Contains(rule.ContainerID));
        }
    }
}
