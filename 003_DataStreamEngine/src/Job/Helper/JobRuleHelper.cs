using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules;

namespace DataStream.Engine.Job.Helper
{
    // JobRuleHelper 
    public static class JobRuleHelper
    {
        /// <summary>
        /// Refresh all paths in the given job
        /// </summary>
        /// <param name="jobRuleRoot"></param>
        /// <returns></returns>
        public static void UpdateJobPaths(this IJobRuleRoot jobRuleRoot)
        {
            // A null root is ignored, so this extension can be called on a null reference.
            if (jobRuleRoot == null)
            {
                return;
            }
            foreach(JobRule_Base jobRule in jobRuleRoot.AllRules())
            {
                (jobRule as IJobRulePathDependent)?.RefreshPath();
            }
        }
    }
}
