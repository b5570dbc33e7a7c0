using System;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using DataStream.Engine.Job.Rules.OutputLogger.Shared;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Common;

namespace DataStream.Engine.Job.Helper
{
    // JobRules extensions
    public static class JobExtensions
    {
        /// <summary>
        /// Automatically arranges rules so they are linked properly
        /// </summary>
        /// <param name="jobRules"></param>
        public static void MakeAutomaticLinks(this JobRules jobRules)
        {
            // output logger
            RuleLogger_Base ruleLogger = null;

            // find the first directory for the path
            RuleSource_Directory ruleSourceDirectory = jobRules.SourceContainers.FindItem((RuleSource_Directory srcdir) => { return true; } );
            // With no directory source, AnchorPath keeps its current value.
            if (ruleSourceDirectory!=null)
            {
                jobRules.AnchorPath = ruleSourceDirectory.ResolvedPath;
            }

            // all source profiles are linked to all source containers
            foreach (RuleProfile_Base ruleProfile in jobRules.SourceProfiles)
            {
                foreach (RuleSource_Base ruleSource in jobRules.SourceContainers)
                {
                    ruleProfile.ContainerID = ruleSource.ID;
                }
            }

            // output formats are linked to all output containers; output loggers to all output containers
            foreach (RuleLogger_Base ruleLoggerRule in jobRules.OutputLoggers)
            {
                foreach (RuleOutput_Base ruleOutput in jobRules.OutputContainers)
                {
                    ruleLoggerRule.ContainerID = ruleOutput.ID;
                }
                // After the loop this holds the last output logger, or null when there are none.
                ruleLogger = ruleLoggerRule;
            }
            foreach (RuleFormat_Base ruleFormat in jobRules.OutputFormats)
            {
                foreach (RuleOutput_Base ruleOutput in jobRules.OutputContainers)
                {
                    ruleFormat.ContainerID = ruleOutput.ID;
                }
                // Formats get the ID of that last logger; with no loggers, LoggerID becomes null.
                ruleFormat.LoggerID = ruleLogger?.ID;
            }
        }

        /// <summary>
        /// Gets job container for given class
        /// </summary>
        /// <param name="jobRules"></param>
        /// <param name="rule"></param>
        /// <returns></returns>
        public static IJobRuleContainer GetJobClassContainer(this JobRules jobRules, IJobRule rule)
        {
            if (rule==null)
            {
                return null;
            }
            // Cleaner references, shapers, loggers and None have no container here and return
            // null.
            switch (rule.JobClass)
            {
                case JobClass.SourceContainer:
                    return jobRules.SourceContainers;
                case JobClass.SourceProfile:
                    return jobRules.SourceProfiles;
                case JobClass.OutputContainer:
                    return jobRules.OutputContainers;
                case JobClass.OutputFormat:
                    return jobRules.OutputFormats;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Convert the rule element to an output file store (if valid)
        /// </summary>
        /// <param name="ruleElement"></param>
        /// <returns></returns>
        public static RuleOutput_Base AsOutputFileStore(this IJobRuleElement ruleElement)
        {
            if (ruleElement==null)
            {
                return null;
            }
            // Only directory and Azure blob outputs count as file stores; other output types
            // return null.
            if (ruleElement is RuleOutput_Directory || ruleElement is RuleOutput_AzureBlob)
            {
                return ruleElement as RuleOutput_Base;
            }
            return null;
        }
    }
}
