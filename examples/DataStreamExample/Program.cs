// Example caller of the DataStream engine: builds a quick job over a folder, saves it as a .datajob next to the folder,
// loads it back, prints its rules and the source-to-target pairs it resolves to.
using System;
using System.IO;
using System.Threading;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Target.Instance.Container;
using DataApp.Shared.Engine.FormatList;
using DataStream.Engine.Actions.Process;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Macro;
using DataStream.Engine.Job.Rules;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.TextFile;

namespace DataStreamExample
{
    /// <summary>
    /// The caller's environment: data profiles by file extension.
    /// </summary>
    internal class ExampleEnvironment : IJobEnvironment
    {
        public Func<string, DataProfile> ResolveProfile => extension =>
            extension == "csv"
                ? new DataProfile { FirstRowHeader = true, FieldOpen = "\"", FieldClose = "\"", FieldSeparate = ",", EscapeCharacter = "\"" }
                : null;
    }

    /// <summary>
    /// The caller's defaults for new rules.
    /// </summary>
    internal class ExampleDefaults : IDefaultValues
    {
        public TextFileEncoding.EncodingSupported Encoding => TextFileEncoding.EncodingSupported.UTF8;
        public LineBreak.Format CellSeparator => LineBreak.Format.Unix;
        public LineBreak.Format LineSeparator => LineBreak.Format.Unix;
        public bool AppendExtraLine => false;
        public int MaxCellSize => 128;
    }

    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: DataStreamExample <folder>");
                return 1;
            }

            string folder = Path.GetFullPath(args[0]).TrimEnd(Path.DirectorySeparatorChar);
            string parent = Path.GetDirectoryName(folder);
            string name = Path.GetFileName(folder);
            if (parent == null)
            {
                Console.Error.WriteLine("the folder must not be a root: the job and its output are written beside it");
                return 1;
            }

            // quick job over the folder, its output in a folder beside it, written with the caller's defaults
            JobRules job = JobCreation.FromDirectory(folder, true);
            RuleOutput_Directory output = job.AddOutputContainer(Path.Combine(parent, name + " Output"), false);
            job.OutputFormats.Clear();
            job.OutputFormats.Add(new RuleFormat_CSV(new ExampleDefaults()) { ContainerID = output.ID });

            job.SaveAs(Path.Combine(parent, name));
            JobRules loaded = JobRules.FromFile(job.FileName);

            Console.WriteLine($"Job '{loaded.Name}' ({loaded.FileName})");
            foreach (JobRule_Base rule in loaded.AllRules())
                Console.WriteLine($"  {rule.ClassName}: {rule.TypeName} '{rule.Name}' [{rule.ExternalID}]");

            // resolve the job's source-to-target pairs in the background, as a program does
            ITracker<CreateJobDescriptorsResult> tracker = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                Messenger.Start<CreateJobDescriptorsAction, CreateJobDescriptorsParams, CreateJobDescriptorsResult>(
                    new CreateJobDescriptorsParams { ProcessorExecutor = loaded.CreateExecutor(new ExampleEnvironment()) },
                    finished => { tracker = finished; done.Set(); });
                done.Wait();
            }

            Console.WriteLine($"{tracker.Result.TotalTasks} task(s)");
            foreach (DescriptorPair pair in tracker.Result.DescriptorList)
            {
                string targetFolder = (pair.Target.Container as DirectoryTargetContainer)?.DirectoryPath ?? string.Empty;
                Console.WriteLine($"  {Path.Combine(pair.Source.Location, pair.Source.Name)} -> {Path.Combine(targetFolder, pair.Target.Name)}");
            }

            return 0;
        }
    }
}
