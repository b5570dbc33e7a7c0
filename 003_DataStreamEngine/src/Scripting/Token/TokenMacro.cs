/*
 * Builds token processors for script expansion and keeps the named presenter objects they resolve
 * against up to date. CreateProcessor pairs a direct parser with a batch resolver holding a
 * "System" presenter, plus "Source" and "Target" presenters when the Transaction flag is set;
 * CreateDemo then fills those with fixed sample values for previews. The Update extension methods
 * fetch a presenter by name through GetTokenSource and mutate it in place via UpdateTokenSource.
 * When the resolver is not a batch resolver, or the lookup yields the default value, the update is
 * skipped without error.
 */
using System;

using DataApp.Shared.Engine.Scripting.Token.Constant;
using DataApp.Shared.Engine.Scripting.Token.Model;
using DataApp.Shared.Engine.Exchange.Source.Interface;

using DataStream.Engine.Job.Processors.Interface;

using WelmeLio.Core.Text.Serialisation.Scripting;
using WelmeLio.Core.Text.Serialisation.Scripting.Parser;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using System.IO;
using WelmeLio.Core.IO.Extentions;


namespace DataStream.Engine.Scripting.Token
{
    public static class TokenMacro
    {
        /// <summary>
        /// Execution uses the processor as built; presenter values are supplied later through the
        /// Update methods as real data becomes known.
        /// </summary>
        public static TokenProcessor CreateExecution(TokenArea tokenAreas)
        {
            return CreateProcessor(tokenAreas);
        }

        public static TokenProcessor CreateDemo(TokenArea tokenAreas)
        {
            TokenProcessor tokenProcessor = CreateProcessor(tokenAreas);

            // Only the Transaction flag adds the Source and Target presenters, so sample data is
            // filled in only in that case.
            if (tokenAreas.HasFlag(TokenArea.Transaction) == true)
            {
                // Create Dummy Data for File Name 
                tokenProcessor.UpdateSourceFromFileName("Test Dir 1\\Sub Dir 2", "Source File.csv");
                // Create Dummy Data for Source
                tokenProcessor.UpdateTokenSource<SourcePresenter>("Source", (sourceModel) =>
                        {
                            sourceModel.ContainerID = "Source_Container_ID";
                            sourceModel.ProfileID = "Source_Profile_ID";
                        }
                    );
                tokenProcessor.UpdateTokenSource<TargetPresenter>("Target", (targetModel) =>
                        {
                            targetModel.ContainerID = "Target_Container_ID";
                            targetModel.FormatID = "Target_Format_ID";
                        }
                    );
            }

            return tokenProcessor;
        }

        public static void UpdateColumnFromColumn(this TokenProcessor tokenProcessor, IDataColumn columnSource)
        {
            tokenProcessor.UpdateTokenSource<ColumnPresenter>("Column", (columnModel) =>
            {
                // The ordinal is shown one-based, so ordinal 0 becomes column index 1.
                columnModel.Index = columnSource.Ordinal + 1;

                columnModel.Name = columnSource.Name;
            });
        }
        public static void UpdateSource(this TokenProcessor tokenProcessor, ISourceContainer processorSource, ISourceProfile processorProfile)
        {
            tokenProcessor.UpdateTokenSource<SourcePresenter>("Source", (sourceModel) =>
                {
                    sourceModel.ContainerID = processorSource.ExternalID;
                    sourceModel.ProfileID = processorProfile.ExternalID;
                }
            );
        }
        public static void UpdateTarget(this TokenProcessor tokenProcessor, IOutputContainer processorOutput, IOutputFormat processorFormat)
        {
            tokenProcessor.UpdateTokenSource<TargetPresenter>("Target", (targetModel) =>
                {
                    targetModel.ContainerID = processorOutput.ExternalID;
                    targetModel.FormatID = processorFormat.ExternalID;
                }
            );
        }

        public static void UpdateSourceFromLocation(this TokenProcessor tokenProcessor, ISourceDescriptor sourceDescriptor)
        {
            if (sourceDescriptor == null)
                return;

            // Location is used as the directory and Name as the file name.
            tokenProcessor.UpdateSourceFromFileName(sourceDescriptor.Location, sourceDescriptor.Name);
        }

        public static void UpdateSourceFromFileName(this TokenProcessor tokenProcessor, string sourcePath, string fileName)
        {
            try
            {
                // The cleaned path is used only for the existence check; the presenter still
                // receives the unmodified sourcePath and fileName.
                FileInfo sourceFile = new FileInfo(Path.Combine(sourcePath.CleanPath("_"), fileName.CleanFileName("_")));

                tokenProcessor.UpdateTokenSource<SourcePresenter>("Source", (sourceModel) =>
                {
                    // A file that does not exist, such as the demo's sample path, takes the
                    // current time as its creation date.
                    sourceModel.DateCreated = ((sourceFile.Exists == true) ? sourceFile.CreationTime : DateTime.Now);
                    // The row number restarts at zero whenever a new source file is set.
                    sourceModel.RowNumber = 0L;

                    // For "Source File.csv" this gives Name "Source File" and Extension ".csv".
                    sourceModel.Name = Path.GetFileNameWithoutExtension(fileName);
                    sourceModel.Location = sourcePath;
                    sourceModel.Extension = Path.GetExtension(fileName);
                });
            }
            catch (Exception)
            {
                // Any exception while building or checking the path leaves the Source presenter
                // with empty name, location and extension and the current time, instead of values
                // kept from an earlier file.
                tokenProcessor.UpdateTokenSource<SourcePresenter>("Source", (sourceModel) =>
                {
                    sourceModel.DateCreated = DateTime.Now;
                    sourceModel.RowNumber = 0L;

                    sourceModel.Name = String.Empty;
                    sourceModel.Location = String.Empty;
                    sourceModel.Extension = String.Empty;
                });
            }
        }

        public static T UpdateTokenSource<T>(this TokenProcessor tokenProcessor, string strName, Action<T> actUpdate)
        {
            T tokenSource = tokenProcessor.GetTokenSource<T>(strName);
            // Comparing against default(T) skips the action when the lookup found nothing, so
            // callers need no null check; for a value-type T, an instance equal to its default
            // would also be skipped.
            if (object.Equals(tokenSource, default(T)) == false)
                actUpdate(tokenSource);

            // The presenter, or default when none was found, is handed back to the caller.
            return tokenSource;
        }
        public static T GetTokenSource<T>(this TokenProcessor tokenProcessor, string strName)
        {
            // Only a TokenResolverBatch supports lookup by name; any other resolver gives
            // default(T).
            if (tokenProcessor.Resolver is TokenResolverBatch tokenResolverBatch)
                return tokenResolverBatch.Source<T>(strName);

            return default(T);
        }

        /// <summary>
        /// Accepts every field name regardless of input.
        /// </summary>
        public static bool FilterField(string fieldName)
        {
            return true;
        }

        static TokenProcessor CreateProcessor(TokenArea tokenAreas)
        {
            TokenResolverBatch resolverBatch = new TokenResolverBatch();

            // The resolver is kept in a local so presenters can be added after the processor is
            // constructed; the processor holds this same instance.
            TokenProcessor tokenProcessor = new TokenProcessor
                                                     (
                                                          new TokenParserDirect(), 
                                                            resolverBatch
                                                     );

            // The System presenter is registered for every combination of areas.
            resolverBatch.Add("System", new SystemPresenter());

            if(tokenAreas.HasFlag(TokenArea.Transaction) == true)
            {
                resolverBatch.Add("Source", new SourcePresenter());
                resolverBatch.Add("Target", new TargetPresenter());
            }

            return tokenProcessor;
        }
    }
}
