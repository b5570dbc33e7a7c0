using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Macro;
using DataStream.Engine.Job.Constant;
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.CleanerManagement
{
    /// <summary>
    /// Identifies a cleaner embedded in the job family
    /// </summary>
    public class CleanerReferenceEmbedded : CleanerReference
    {
        #region Fields....
        // the actual cleaner data as a string
        private string _cleanerData;
        #endregion

        #region Construction....
        /// <summary>
        /// creates a new instance of the <see cref="CleanerReferenceEmbedded"/> class. 
        /// </summary>
        public CleanerReferenceEmbedded()
        {
            // Starts empty rather than null, so CanExecute reports false until content is saved.
            _cleanerData = String.Empty;
        }

        /// <summary>
        /// create a clone
        /// </summary>
        /// <param name="ruleCopy"></param>
        public CleanerReferenceEmbedded(CleanerReferenceEmbedded ruleCopy) : base(ruleCopy)
        {
            this._cleanerData = ruleCopy._cleanerData;
        }
        #endregion 

        #region Properties....

        // Type details for class
        public override string TypeName
        {
            get { return "Embedded Cleaner"; }
        }

        /// <summary>
        /// the embedded cleaner content (base64 encoded)
        /// </summary>
        public string CleanerData
        {
            get { return _cleanerData; }
            set
            {
                // A null value is ignored and the previous content kept, so _cleanerData is never
                // null.
                if (value == null)
                {
                    return;
                }
                // RefreshExecutable runs only when SetAndNotifyChanging returns true, so assigning
                // the same content does not refresh.
                if (SetAndNotifyChanging(ref _cleanerData, value, "CleanerData", NotifyBeforeChange))
                {
                    RefreshExecutable();
                }
            }
        }
        #endregion

        #region CleanerReference Implementation....
        /// <summary>
        /// Open a cleaner from a cleaner reference
        /// </summary>
        /// <returns></returns>
        public override DataApp.Shared.Engine.DataClean.DataCleanRules Open()
        {
            // open the cleaner data
            DataCleanRules dataCleanRules;
            // Stored form is base64 of UTF-8 XML text, the reverse of Save; malformed base64
            // throws here and is not caught.
            byte[] blockData = Convert.FromBase64String(CleanerData);
            dataCleanRules = DataCleanRules.FromString(System.Text.Encoding.UTF8.GetString(blockData));

            // handle error
            if (dataCleanRules == null)
            {
                // When the text cannot be parsed into rules, a new initialised cleaner is
                // returned; CleanerData stays unchanged until Save is called.
                dataCleanRules = DataCleanRules.CreateNew(true);
                CleanerCreation.InitialiseNew(dataCleanRules);
            }
            // CleanerID follows whichever cleaner is returned, including a newly created fallback.
            CleanerID = dataCleanRules.ID;
            return dataCleanRules;
        }

        /// <summary>
        /// Save the cleaner to a cleaner reference
        /// </summary>
        /// <param name="dataCleaner"></param>
        /// <returns></returns>
        public override bool Save(DataApp.Shared.Engine.DataClean.DataCleanRules dataCleaner)
        {
            // Encoding order must mirror Open: XML text, then UTF-8 bytes, then base64.
            string wsXML = DataCleanRules.ToString(dataCleaner, true);
            byte[] blockData = System.Text.Encoding.UTF8.GetBytes(wsXML);
            // Goes through the property so change notification and RefreshExecutable happen when
            // the content differs.
            CleanerData = Convert.ToBase64String(blockData);
            // Dirty state comes from the cleaner's own change flag, not from whether CleanerData
            // changed.
            IsDirty = dataCleaner.HasChanged();
            CleanerID = dataCleaner.ID;
            return true;
        }

        /// <summary>
        /// check if valid...
        /// </summary>
        /// <returns></returns>
        public override bool CanExecute()
        {
            return !String.IsNullOrEmpty(CleanerData);
        }

        /// <summary>
        /// check if data cleaner can be opened
        /// </summary>
        /// <returns></returns>
        public override bool CanOpen()
        {
            // Unlike CanExecute, this does not require CleanerData to be present.
            return true;
        }

        /// <summary>
        /// create clone
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The copy shares the same string content, which is immutable, so the two instances
            // can change independently.
            return new CleanerReferenceEmbedded(this);
        }

        /// <summary>
        /// create a default cleaner name
        /// </summary>
        /// <returns></returns>
        protected override string MakeNewCleanerName()
        {
            return "Embedded Cleaner";
        }
        #endregion


    }
}
