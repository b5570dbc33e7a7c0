/*
 * Gives a newly created row-ratio shaper its default split, a "Data" bucket of 80 and a "Test"
 * bucket of 20. A null shaper is left untouched.
 */
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using DataStream.Engine.Job.Rules.OutputLogger.Shared;
using DataStream.Engine.Job.Rules.OutputShaper.Shapers;
using DataStream.Engine.Job.Rules.OutputShaper.Shared;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using static WelmeLio.Core.Text.TextFile.TextFileEncoding;
using WelmeLio.Core.TextTable.Shared;

namespace DataStream.Engine.Job.Macro
{
    public static class RuleConfiguration
    {
        public static void InitialiseNew(this RuleShaper_RowRatio ruleShaper)
        {
            if (ruleShaper == null)
            {
                return;
            }

            // The sizes sum to 100, an 80/20 split. These buckets are added to any already
            // present, so a second call leaves four buckets.
            ruleShaper.Buckets.Add(new RatioBucket() { BucketName = "Data", BucketSize = 80 });
            ruleShaper.Buckets.Add(new RatioBucket() { BucketName = "Test", BucketSize = 20 });
        }
    }
}
