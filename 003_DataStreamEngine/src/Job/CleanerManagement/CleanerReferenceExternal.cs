using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Macro;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using WelmeLio.Core.IO;

namespace DataStream.Engine.Job.CleanerManagement
{
    /// <summary>
    /// Identifies a cleaner held in an external file
    /// </summary>
    public class CleanerReferenceExternal : CleanerReference
    {
        #region Fields....
        // the file path
        private string _fileName;
        #endregion

        #region Construction....
        /// <summary>
        /// creates a new instance of the <see cref="CleanerReferenceExternal"/> class. 
        /// </summary>
        public CleanerReferenceExternal()
        {
            // The file name is never null: null starts as empty and the setter ignores null.
            _fileName = String.Empty;
        }

        /// <summary>
        /// create a clone
        /// </summary>
        /// <param name="ruleCopy"></param>
        public CleanerReferenceExternal(CleanerReferenceExternal ruleCopy) : base(ruleCopy)
        {
            this._fileName = ruleCopy._fileName;
        }
        #endregion 

        #region Properties....

        // Type details for class
        public override string TypeName
        {
            get { return "External Cleaner"; }
        }

        /// <summary>
        /// the cleaner reference file name
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set {
                if (value == null)
                {
                    return;
                }
                // These steps run only when the value actually changed. The cached path is cleared
                // first, so the executable check and the new name use the new file.
                if (SetAndNotifyChanging(ref _fileName, value, "FileName", NotifyBeforeChange))
                {
                    // notify we've been refreshed
                    RefreshCleanerPath();

                    // recheck if rule is executable...
                    RefreshExecutable();

                    // update the cleaner name if required
                    UpdateCleanerName();
                }
            }
        }

        // store the full path for the cleaner file
        private string _resolvedFileName;
        /// <summary>
        /// The fully resolved file name for the cleaner reference
        /// </summary>
        [XmlIgnore]
        public string ResolvedFileName
        {
            get
            {
                // Null means not yet computed. An empty result is cached too and is not recomputed
                // until RefreshCleanerPath runs.
                if (_resolvedFileName == null)
                {
                    _resolvedFileName = CreateFullCleanerPath();
                }
                return _resolvedFileName;
            }
        }

        /// <summary>
        /// The fully resolved path for the cleaner reference
        /// </summary>
        [XmlIgnore]
        public string ResolvedPath
        {
            get
            {
                if (String.IsNullOrEmpty(ResolvedFileName))
                {
                    return string.Empty;
                }
                return Path.GetDirectoryName(ResolvedFileName);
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
            DataCleanRules dataCleanRules = null;
            if (CanOpen())
            {
                dataCleanRules = DataCleanRules.FromFile(ResolvedFileName);
            }
            // A failed or skipped open also clears CleanerID to null.
            CleanerID = dataCleanRules?.ID;
            return dataCleanRules;
        }

        /// <summary>
        /// Save the cleaner to a cleaner reference
        /// </summary>
        /// <param name="dataCleaner"></param>
        /// <returns></returns>
        public override bool Save(DataApp.Shared.Engine.DataClean.DataCleanRules dataCleaner)
        {
            DataCleanRules.ToFile(ResolvedFileName, dataCleaner, true);
            // The dirty flag is taken from the cleaner's state after the write. The method always
            // returns true.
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
            string strPath = ResolvedFileName;
            if (string.IsNullOrEmpty(strPath))
            {
                return false;
            }
            return File.Exists(strPath);
        }

        /// <summary>
        /// check if data cleaner can be opened
        /// </summary>
        /// <returns></returns>
        public override bool CanOpen()
        {
            // we can..
            string strPath = ResolvedFileName;
            if (string.IsNullOrEmpty(strPath))
            {
                return false;
            }
            return File.Exists(strPath);
        }

        /// <summary>
        /// create clone
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            return new CleanerReferenceExternal(this);
        }
        #endregion

        #region Internal Events
        /// <summary>
        /// called on refresh of cleaner path
        /// </summary>
        internal void RefreshCleanerPath()
        {
            // Callers rebind to the new path through these notifications; the path is rebuilt
            // lazily on the next read.
            _resolvedFileName = null;
            RaisePropertyChanged(nameof(ResolvedFileName));
            RaisePropertyChanged(nameof(ResolvedPath));
        }
        #endregion

        #region Private Methods---------------------------------
        // create the cleaner path
        private string CreateFullCleanerPath()
        {
            string strFullSourcePath = Parent?.GetRootElement()?.FilePath;
            // With no job file path there is nothing to resolve against, so the stored name is
            // used as given.
            if (string.IsNullOrEmpty(strFullSourcePath))
            {
                return _fileName;
            }
            else if (File.Exists(this._fileName))
            {
                return this._fileName;
            }
            // otherwise return the full path
            return LocalPath.FullPath(strFullSourcePath, this._fileName);
        }

        /// <summary>
        /// update the cleaner name
        /// </summary>
        protected void UpdateCleanerName()
        {
            string strFullPath = ResolvedFileName;
            if (!string.IsNullOrEmpty(strFullPath))
            {
                // The name is set through the property, so it raises change notification; for
                // example, "rules\clean.dcr" becomes "clean".
                if (!String.IsNullOrEmpty(Path.GetFileNameWithoutExtension(strFullPath)))
                {
                    Name = Path.GetFileNameWithoutExtension(strFullPath);
                }
            }
        }

        /// <summary>
        /// create a default cleaner name
        /// </summary>
        /// <returns></returns>
        protected override string MakeNewCleanerName()
        {
            return "External Cleaner (no filename)";
        }
        #endregion

    }
}
