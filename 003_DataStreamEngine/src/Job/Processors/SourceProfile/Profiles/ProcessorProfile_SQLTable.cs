using System;



using System.Linq;




using DataApp.Shared.Engine.Exchange.Source.Interface;

using DataApp.Shared.Engine.Exchange.Source.Common;

using DataApp.Shared.Engine.Exchange.Source.Instance.Container;

using DataApp.Shared.Engine.Exchange.Source.Instance.Profile;

using DataApp.Shared.Engine.Exchange.Source.Descriptor;



using DataStream.Engine.Job.Constant;

using DataStream.Engine.Job.Processors.SourceProfile.Shared;

using DataStream.Engine.Job.Rules.SourceProfile.Profiles;

using DataStream.Engine.Job.Rules.SourceProfile.Shared;



using WelmeLio.Core.Text.Extensions;



namespace DataStream.Engine.Job.Processors.SourceProfile.Profiles
{
    /// <summary>
    /// Source profile that accepts database tables and views whose name passes at least one of the
    /// configured table markers. The markers are converted once in the constructor, so later edits
    /// to the rule are not seen here.
    /// </summary>
    public class ProcessorProfile_SQLTable :
        ProcessorProfile_Base
    {
        #region Class Level Declarations . . .
        /// <summary>
        /// Table Names To Take
        /// </summary>
        private readonly TableMarkerProc[] _tableMarkers;
        #endregion


        #region Instance . . .
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessorProfile_SQLTable"/> class.
        /// </summary>
        public ProcessorProfile_SQLTable(RuleProfile_SQLTable ruleCopy) :
            base(ruleCopy)
        {
            // CONVERT THE TABLE MARKERS
            _tableMarkers = ruleCopy.Tables.Select(marker => new TableMarkerProc(marker)).ToArray();
        }
        #endregion


        #region ISourceProfile Properties/Methods . . .
        /// <summary>
        /// Determines whether the file is a match.
        /// </summary>
        /// <param name="fullPath">The full path.</param>
        /// <param name="fileType">Type of the file.</param>
        /// <returns>true is there is a match</returns>
        public override bool IsMatch(string fullPath, SourceType fileType)
        {
            // INITIALIZE RESPONSE
            bool bMatch = false;

            // Any other source type is rejected before the markers are consulted, so files never
            // match this profile.
            if ((fileType == SourceType.Table) || (fileType == SourceType.View))
            {
                // The markers are OR-ed, and the first one that matches ends the loop. An inverted
                // marker matches every name it would otherwise reject, so a single inverted marker
                // can admit most tables.
                foreach (TableMarkerProc tableMarker in _tableMarkers)
                {
                    // CHECK IF MATCH
                    bMatch = tableMarker.IsMatch(fullPath);

                    // CHECK IF EXIT LOOP
                    if (bMatch) break;
                }
            }

            // With no markers configured the loop never runs and the result stays false.
            return bMatch;
        }


        /// <summary>
        /// Creates the source descriptor.
        /// </summary>
        /// <param name="processorContext">The processor context.</param>
        /// <param name="containerDescriptor">The container descriptor.</param>
        /// <param name="strLocation">The location path.</param>
        /// <param name="strName">The object name.</param>
        /// <returns>
        /// A source descriptor for a location/file.
        /// </returns>
        public override ISourceDescriptor CreateDescriptor(
            ProcessorContext processorContext, ISourceContainerDescriptor containerDescriptor, string strLocation, string strName)
        {
            // ENSURE THE CORRECT CONTAINER
            var sqlContainer = containerDescriptor as SQLServerSourceContainer;

            // CREATE AND CACHE
            var iSourceInstance = 
                processorContext.Store.GetValue<ProcessorProfile_SQLTable, SQLSourceInstance>(this, "SQLSourceInstance", () =>
                    new SQLSourceInstance()
                    {
                        // ROUTE FILE NAME PATTERN TO THIS PROFILE
                        ProfileID = this.ID
                    });

            // RETURN THE SOURCE DESCRIPTOR
            return new SQLSourceDescriptor(sqlContainer, iSourceInstance, strLocation, strName);
        }
        #endregion
    }
}
