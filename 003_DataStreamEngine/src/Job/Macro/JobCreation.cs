/*
 * Builds and updates the default rule set of a job from a file or directory path. FromFile and
 * FromDirectory create fresh rules and call AddFile or AddDirectory. These add or reuse a source
 * directory container, CSV source profiles that point to it by ID, and an output directory with a
 * file logger and a CSV format that point to that output by ID. With syncPath set, containers and
 * profiles are matched by path or filter, so repeated calls can add more of them; without it, the
 * first item of each type is reused and overwritten. SeperatorFormatHelper maps file extensions to
 * delimiter settings.
 */
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Rules.SourceProfile.Profiles;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Macro;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using DataStream.Engine.Job.Rules.OutputLogger.Loggers;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.Engine.Job.Rules.SourceProfile;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.IO.Bulk;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DataStream.Engine.Job.Macro
{
    public static class JobCreation
    {
        /// <summary>
        /// Ensures the rules hold at least one source directory and one output directory, reusing
        /// the first of each if present; unlike AddSourceContainer, it leaves the settings of an
        /// existing item as they are.
        /// </summary>
        public static RuleSource_Directory InitialiseNew(this JobRules jobRules)
        {
            RuleSource_Directory srcDir = jobRules.SourceContainers.FindItem<RuleSource_Directory>(srcdir => true);
            if (srcDir == null)
            {
                srcDir = new RuleSource_Directory();
                jobRules.SourceContainers.Add(srcDir);
            }
            RuleOutput_Directory outDir = jobRules.OutputContainers.FindItem<RuleOutput_Directory>(outdir => true);
            if (outDir == null)
            {
                outDir = new RuleOutput_Directory();
                jobRules.OutputContainers.Add(outDir);
            }

            return srcDir;
        }

        public static void AddEmbeddedCleaner(this JobRules jobRules)
        {
            CleanerReferenceEmbedded cleanerReference = new CleanerReferenceEmbedded();
            cleanerReference.InitialiseEmbeddedCleaner();
            jobRules.CleanerReferences.Add(cleanerReference);
        }

        /// <summary>
        /// Creates a cleaner rule set, fills it through CleanerCreation.InitialiseNew and saves it
        /// into the reference; a null reference is ignored.
        /// </summary>
        public static void InitialiseEmbeddedCleaner(this CleanerReferenceEmbedded cleanerReference)
        {
            if (cleanerReference == null)
            {
                return;
            }

            // Create standard job cleaner
            var cleanerRules = DataCleanRules.CreateNew(false);
            CleanerCreation.InitialiseNew(cleanerRules);

            // save back to reference
            cleanerReference.Save(cleanerRules);
        }

        public static JobRules FromFile(string fullPath, bool syncPath)
        {
            var jobRules = JobRules.CreateNew(true);
            jobRules.AddFile(fullPath, syncPath);
            return jobRules;
        }
        public static JobRules FromDirectory(string directoryPath, bool syncPath)
        {
            var jobRules = JobRules.CreateNew(true);
            jobRules.AddDirectory(directoryPath, syncPath);
            return jobRules;
        }

        /// <summary>
        /// Empties the five source and output collections; cleaner references are left in place.
        /// </summary>
        public static JobRules ClearContainers(this JobRules jobRules)
        {
            jobRules.SourceProfiles.Clear();
            jobRules.SourceContainers.Clear();
            jobRules.OutputLoggers.Clear();
            jobRules.OutputFormats.Clear();
            jobRules.OutputContainers.Clear();
            return jobRules;
        }
        public static JobRules AddFile(this JobRules jobRules, string fullPath, bool syncPath)
        {
            // The path is split so that "C:\Data\in.csv" gives the directory "C:\Data" and the
            // filter "in.csv". The exact file name becomes the profile filter, the source
            // container covers the whole directory, and the output container gets an empty path.
            string directoryPath = Path.GetDirectoryName(fullPath);
            string filter = Path.GetFileName(fullPath);

            // Source Container - whole directory
            RuleSource_Directory sourceDir = jobRules.AddSourceContainer(directoryPath, syncPath);

            // Profile - file
            jobRules.AddSourceProfile(sourceDir, filter, syncPath);

            // Output Container - root
            RuleOutput_Directory outputDir = jobRules.AddOutputContainer(string.Empty, syncPath);

            // Output Logger - default
            jobRules.AddOutputLogger(outputDir);

            // Output format - default
            jobRules.AddOutputFormat(outputDir);

            return jobRules;
        }
        public static JobRules AddDirectory(this JobRules jobRules, string directoryPath, bool syncPath)
        {
            List<KeyValuePair<string, int>> extensions = FindExtensions(directoryPath);

            // Limit to one if not syncing
            if (!syncPath && (extensions.Count > 1))
            {
                // Extensions come back ordered by file count, highest first, so without syncPath
                // only the most common known extension gets a profile; for example, 5 .csv files
                // and 2 .txt files leave just ".csv".
                extensions.RemoveRange(1, extensions.Count - 1);
            }

            // Source Container - whole directory
            RuleSource_Directory sourceDir = jobRules.AddSourceContainer(directoryPath, syncPath);

            // Profiles - file
            foreach (var extension in extensions)
            {
                // The key is a lowercase extension such as ".csv", which gives the filter "*.csv".
                // With syncPath, each extension finds or adds its own profile, all tied to the one
                // source container; the output path here is "..\Output", not the empty path
                // AddFile uses.
                jobRules.AddSourceProfile(sourceDir, "*" + extension.Key, syncPath);
            }

            // Output Container - root
            RuleOutput_Directory outputDir = jobRules.AddOutputContainer("..\\Output", syncPath);

            // Output Logger - default
            jobRules.AddOutputLogger(outputDir);

            // Output format - default
            jobRules.AddOutputFormat(outputDir);

            return jobRules;
        }
        public static RuleSource_Directory AddSourceContainer(this JobRules jobRules, string directoryPath, bool syncPath)
        {
            RuleSource_Directory sourceDir;

            // With syncPath the container is matched by directory path, ignoring case, so a new
            // path adds a second container. Otherwise the first directory container is taken
            // whatever its path, and the assignments below overwrite it.
            if (syncPath)
            {
                sourceDir = jobRules.SourceContainers.FindItem<RuleSource_Directory>(srcdir => string.Equals(srcdir.DirectoryPath, directoryPath, StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                sourceDir = jobRules.SourceContainers.FindItem<RuleSource_Directory>(srcdir => true);
            }

            if (sourceDir == null)
            {
                sourceDir = new RuleSource_Directory();
                jobRules.SourceContainers.Add(sourceDir);
            }

            // These assignments run for found and new containers alike, so an existing container
            // loses its name and has recursion switched on.
            sourceDir.Name = "";
            sourceDir.DirectoryPath = directoryPath;
            sourceDir.RecurseDirectory = true;
            
            return sourceDir;
        }
        public static JobRules AddSourceProfile(this JobRules jobRules, RuleSource_Directory sourceContainer, string filter, bool syncPath)
        {
            // source profile - file
            RuleProfile_CSV sourceProf;
            // Uses the same find-or-add pattern as AddSourceContainer, matching by file name
            // filter when syncing; sourceContainer must be non-null because its ID is read below.
            if (syncPath)
            {
                sourceProf = jobRules.SourceProfiles.FindItem<RuleProfile_CSV>(srcprof => string.Equals(srcprof.TextFile.FileNameFilter, filter, StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                sourceProf = jobRules.SourceProfiles.FindItem<RuleProfile_CSV>(srcprof => true);
            }

            if (sourceProf == null)
            {
                sourceProf = new RuleProfile_CSV();
                jobRules.SourceProfiles.Add(sourceProf);
            }

            sourceProf.Name = "";
            sourceProf.ContainerID = sourceContainer.ID;
            sourceProf.TextFile.FileNameFilter = filter;
            // The filter's extension decides the delimiters: "*.psv" gives a pipe separator, while
            // a filter such as "*" with no extension falls to the comma default.
            SeperatorFormatHelper.UpdateFromExtension(filter, sourceProf.Delimeters);

            return jobRules;
        }
        public static RuleOutput_Directory AddOutputContainer(this JobRules jobRules, string directoryPath, bool syncPath)
        {
            RuleOutput_Directory outputDir;
            // Matches output containers by directory path when syncing and otherwise reuses the
            // first one; CreateDirectory is set on whichever container is returned.
            if (syncPath)
            {
                outputDir = jobRules.OutputContainers.FindItem<RuleOutput_Directory>(outdir => string.Equals(outdir.DirectoryPath, directoryPath, StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                outputDir = jobRules.OutputContainers.FindItem<RuleOutput_Directory>(outdir => true);
            }

            if (outputDir == null)
            {
                outputDir = new RuleOutput_Directory();
                jobRules.OutputContainers.Add(outputDir);
            }

            outputDir.Name = "";
            outputDir.DirectoryPath = directoryPath;
            outputDir.CreateDirectory = true;

            return outputDir;
        }
        public static JobRules AddOutputLogger(this JobRules jobRules, RuleOutput_Directory outputContainer)
        {
            // Output Logger - default
            // We want the outputs to go into the root directory. So far we have only source directories
            RuleLogger_File outputLogger = jobRules.OutputLoggers.FindItem<RuleLogger_File>(logger => true);

            // The first file logger is reused whether or not syncPath is set, so each call points
            // that single logger at the output container passed in.
            if (outputLogger == null)
            {
                outputLogger = new RuleLogger_File();
                jobRules.OutputLoggers.Add(outputLogger);
            }

            outputLogger.Name = "";
            outputLogger.ContainerID = outputContainer.ID;

            return jobRules;
        }

        public static JobRules AddOutputFormat(this JobRules jobRules, RuleOutput_Directory outputContainer)
        {
            // Output format - default
            RuleFormat_CSV outputFormat = jobRules.OutputFormats.FindItem<RuleFormat_CSV>(format => true);
            // As with the logger, only one CSV format is kept, and its ContainerID follows the
            // latest output container passed in.
            if (outputFormat == null)
            {
                outputFormat = new RuleFormat_CSV();
                jobRules.OutputFormats.Add(outputFormat);
            }

            outputFormat.Name = "";
            outputFormat.ContainerID = outputContainer.ID;

            return jobRules;
        }

        /// <summary>
        /// Counts files per known extension in the directory; a missing directory yields an empty
        /// list.
        /// </summary>
        public static List<KeyValuePair<string, int>> FindExtensions(string directoryPath)
        {
            Dictionary<string, int> extensionCounts = new Dictionary<string, int>();

            try
            {
                if (Directory.Exists(directoryPath))
                {
                    var iterator = new DirectoryIterator();
                    var iterations = iterator.Execute(directoryPath, DirectoryIterator.FileType.File, "*.*", true);
                    foreach (var iteration in iterations)
                    {
                        string extension = iteration.Name;
                        // The name is passed by ref and replaced with its lowercase extension, so
                        // "A.CSV" and "b.csv" are both counted under ".csv".
                        if (SeperatorFormatHelper.IsKnownExtension(ref extension))
                        {
                            if (!extensionCounts.TryGetValue(extension, out var count))
                            {
                                count = 0;
                            }
                            extensionCounts[extension] = count + 1;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception during iteration is logged, and the counts gathered up to that
                // point are still returned.
                AppLog.Output.WriteError("Find Extensions", "Job Create", ex);
            }

            // Sorting by count in descending order puts the most frequent extension first.
            return extensionCounts.OrderByDescending(kvp => kvp.Value).Select(kvp => kvp).ToList();
        }
    }

    public static class SeperatorFormatHelper
    {
        public static bool IsKnownExtension(ref string strExtension)
        {
            // The ref argument is overwritten with the lowercase extension even when the result is
            // false; null input yields null and false.
            strExtension = Path.GetExtension(strExtension)?.ToLower();

            switch (strExtension)
            {
                case ".csv":
                case ".psv":
                case ".tsv":
                case ".tab":
                case ".txt":
                    return true;
            }
            return false;
        }

        public static DataStream.Engine.Job.Rules.Model.DelimetersSource UpdateFromExtension(string strExtension, DataStream.Engine.Job.Rules.Model.DelimetersSource delimetersSource)
        {
            // Changes the passed instance and returns it. The extension is read from the end of
            // the string, so a full name, a filter or a bare extension all work.
            strExtension = Path.GetExtension(strExtension)?.ToLower();

            switch (strExtension)
            {

                case ".csv":
                    delimetersSource.FieldOpen = "\"";
                    delimetersSource.FieldClose = "\"";
                    delimetersSource.FieldSeparate = ",";
                    delimetersSource.FirstRowIsHeader = true;
                    break;
                case ".psv":
                    delimetersSource.FieldOpen = "\"";
                    delimetersSource.FieldClose = "\"";
                    delimetersSource.FieldSeparate = "|";
                    delimetersSource.FirstRowIsHeader = true;
                    break;
                case ".tsv":
                case ".tab":
                    delimetersSource.FieldOpen = "\"";
                    delimetersSource.FieldClose = "\"";
                    delimetersSource.FieldSeparate = "Tab";
                    delimetersSource.FirstRowIsHeader = true;
                    break;
                // .txt files are read without quote characters and without a header row, unlike
                // the other known types.
                case ".txt":
                    delimetersSource.FieldOpen = string.Empty;
                    delimetersSource.FieldClose = string.Empty;
                    delimetersSource.FieldSeparate = "Tab";
                    delimetersSource.FirstRowIsHeader = false;
                    break;

                // Anything unrecognised, including a name with no extension, is treated like .csv.
                default:
                    delimetersSource.FieldOpen = "\"";
                    delimetersSource.FieldClose = "\"";
                    delimetersSource.FieldSeparate = ",";
                    delimetersSource.FirstRowIsHeader = true;
                    break;
            }
            return delimetersSource;
        }
    }
}
