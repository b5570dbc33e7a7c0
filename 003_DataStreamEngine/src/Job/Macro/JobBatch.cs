/*
 * Writes a Windows batch file next to a job file that runs the command executable on that job, and
 * can pass each job variable as a switch. MakeBatchFile takes its path from MakeBatchFileName,
 * writes the whole script in one pass and returns that path to the caller.
 */
using System.IO;
using System.Text;
using DataStream.Engine.Scripting.Script;

namespace DataStream.Engine.Job.Macro
{
    public static class JobBatch
    {
        public static string MakeBatchFile(this JobRules jobRules, string exePath, bool includeVariables)
        {
            // The two variants get different names, so a batch file with variables and one without
            // can sit side by side in the job's folder.
            string batchFilePath = MakeBatchFileName(jobRules.FileName, includeVariables);

            // UTF8Encoding(false) writes no byte-order mark, which cmd would otherwise read as
            // part of the first command.
            Encoding encoding = new UTF8Encoding(false);

            // With append set to false, an existing batch file of the same name is overwritten.
            using (TextWriter textWriter = new StreamWriter(batchFilePath, append: false, encoding: encoding))
            {
                textWriter.WriteLine("ECHO OFF");
                textWriter.Write("SET commandLocation=");
                textWriter.WriteLine(exePath);
                textWriter.WriteLine("ECHO ON");

                textWriter.WriteLine();

                // The executable is found through the commandLocation variable set above. The
                // quotes keep folder paths that contain spaces intact.
                textWriter.Write("\"%commandLocation%\\DataStream.Command.exe\" ");

                textWriter.Write("\"");
                // Only the job's file name is written, not its directory.
                textWriter.Write(Path.GetFileName(jobRules.FileName));
                textWriter.Write("\"");

                if (includeVariables)
                {
                    foreach (var kvp in ScriptJob.ListVariables(jobRules))
                    {
                        // Each switch goes on its own line. A trailing caret continues the
                        // command, so key Region with value North adds the line: tab
                        // /Region:"North".
                        textWriter.WriteLine(" ^");
                        textWriter.Write("\t");
                        textWriter.Write("/");
                        textWriter.Write(kvp.Key);
                        textWriter.Write(":\"");
                        textWriter.Write(kvp.Value);
                        textWriter.Write("\"");
                    }
                    // Ends the last switch line, or the command line itself when the job has no
                    // variables.
                    textWriter.WriteLine();
                }
                else
                {
                    textWriter.WriteLine();
                    textWriter.WriteLine();
                }

                // PAUSE keeps the console window open after the command finishes.
                textWriter.WriteLine("PAUSE");
            }

            return batchFilePath;
        }

        private static string MakeBatchFileName(string jobFileName, bool includeVariables)
        {
            string directory = Path.GetDirectoryName(jobFileName);
            string fileName = Path.Combine(directory, Path.GetFileNameWithoutExtension(jobFileName));

            if (includeVariables)
            {
                return fileName + " Command (with variables).bat";
            }

            return fileName + " Command.bat";
        }
    }
}
