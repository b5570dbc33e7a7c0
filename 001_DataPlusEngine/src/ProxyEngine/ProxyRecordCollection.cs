/*
 * Keeps an ordered, change-tracked list of proxy records that can be looked up by name and read
 * from or written to a UTF-8 JSON file. Name lookups are linear scans that ignore case. Plain Add
 * and Insert accept duplicate names, while the NextName methods pick a name not yet in use. The
 * collection-changed overrides keep each record's Owner and Ordinal in step with its position,
 * renumbering from the first affected index before the base class raises the notification.
 */
using DataPlus.Engine.ProxyEngine.Helper;

using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Text.Serialisation.JSON;
using WelmeLio.Core.Text.Serialisation.JSON.Output;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DataPlus.Engine.ProxyEngine
{
    public class ProxyRecordCollection : SyncableIndexedNotify<ProxyRecord>
    {
        #region Constants

        private const int BUFFER_SIZE = 16384;

        #endregion Constants

        #region Constructors


        public ProxyRecordCollection()
        {
        }

        /// <summary>
        /// Fills the new collection with copies of each record; the copies take this collection as
        /// owner, while the source records keep theirs.
        /// </summary>
        private ProxyRecordCollection(ProxyRecordCollection ccCopy)
        {
            ProxyRecord itmNew;

            foreach (ProxyRecord itmCopy in ccCopy)
            {
                itmNew = new ProxyRecord(itmCopy);

                Add(itmNew);
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Returns the first record whose name matches, ignoring case, or null when none does.
        /// </summary>
        public ProxyRecord this[string strName]
        {
            get
            {
                int intIndex = _FindByName(strName);

                if (intIndex != -1)
                {
                    return this[intIndex];
                }

                return null;
            }
        }

        #endregion Properties

        #region Events

        #endregion Events

        #region Methods

        /// <summary>
        /// Adds a proxy record with the specified name.
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public ProxyRecord Add(string strName)
        {
            ProxyRecord prfNew = new ProxyRecord(strName);

            Add(prfNew);

            return prfNew;
        }

        /// <summary>
        /// Uses the cleaned name itself if no record has it, otherwise appends the next free
        /// number.
        /// </summary>
        public ProxyRecord AddNextName(string strName)
        {
            ProxyRecord prfNew = new ProxyRecord(_FindNextName(strName, true));

            Add(prfNew);

            return prfNew;
        }

        public ProxyRecord AddNextName(string strName, ProxyRecord proxyCopy)
        {
            ProxyRecord prfNew = new ProxyRecord(_FindNextName(strName, true), proxyCopy);

            Add(prfNew);

            return prfNew;
        }

        public ProxyRecord InsertNextName(int index, string strName)
        {
            ProxyRecord prfNew = new ProxyRecord(_FindNextName(strName, true));

            Insert(index, prfNew);

            return prfNew;
        }

        public ProxyRecord InsertNextName(int index, string strName, ProxyRecord proxyCopy)
        {
            ProxyRecord prfNew = new ProxyRecord(_FindNextName(strName, true), proxyCopy);

            Insert(index, prfNew);

            return prfNew;
        }

        /// <summary>
        /// Loads copies rather than the given records, so records that belong to another collection
        /// are not moved to this one.
        /// </summary>
        public void SetFromCopy(IEnumerable<ProxyRecord> enumCopy)
        {
            Load(enumCopy.Select(prx => new ProxyRecord(prx)));
        }

        public bool HasChanged()
        {
            return ChangeCount > 0;
        }

        public bool ResetChanged()
        {
            return ChangeCountReset() > 0;
        }

        public bool Contains(string strName)
        {
            return _FindByName(strName) != -1;
        }

        public ProxyRecordCollection Clone()
        {
            return new ProxyRecordCollection(this);
        }

        /// <summary>
        /// Filters lazily, so each record's validity is checked when the result is enumerated, not
        /// when this method is called.
        /// </summary>
        public IEnumerable<ProxyRecord> ValidProxies()
        {
            return this.Where(item => item.IsValid);
        }

        public void RemoveInvalid()
        {
            Remove(item => !item.IsValid);
        }

        public static ProxyRecordCollection FromFile(string fileName)
        {
            // Exceptions from opening or parsing reach the caller. The reader uses UTF-8 without
            // byte-order-mark detection and leaves the stream for the outer using to close.
            using (Stream extFile = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read, BUFFER_SIZE, FileOptions.SequentialScan))
            {
                using (TextReader txtFile = new StreamReader(extFile, Encoding.UTF8, false, BUFFER_SIZE, true))
                {
                    ProxyRecordCollection ldcCollection = new ProxyRecordCollection();
                    List<ProxyRecord> ldcAll = JSON.DecodeFrom<List<ProxyRecord>>(txtFile);

                    // Records with an empty or missing name are dropped. The rest arrive through a
                    // single Load, which sets their owners and numbers their ordinals from 0.
                    ldcCollection.Load(ldcAll.Where(prof => !string.IsNullOrEmpty(prof.Name)));

                    return ldcCollection;
                }
            }
        }

        public static void ToFile(ProxyRecordCollection proxyCollection, string fileName, bool formatted)
        {
            // FileMode.Create overwrites any existing file, and FileShare.None keeps other readers
            // out while it is written.
            using (Stream extFile = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None, BUFFER_SIZE, FileOptions.SequentialScan))
            {
                using (TextWriter txtFile = new StreamWriter(extFile, Encoding.UTF8, BUFFER_SIZE, true))
                {
                    OutputOptions opsDefault = new OutputOptions() { UseExtensions = false };

                    if (formatted)
                    {
                        // formatted picks EncodeToFormated over EncodeTo; both serialize a list
                        // snapshot taken at this point.
                        JSON.EncodeToFormated(proxyCollection.ToList(), txtFile, opsDefault);
                    }
                    else
                    {
                        JSON.EncodeTo(proxyCollection.ToList(), txtFile, opsDefault);
                    }
                }
            }
        }

        #endregion Methods

        #region Implementation

        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            switch (changeAction)
            {
                // SetOwner runs first because attaching to a new owner resets Ordinal to -1.
                // Renumbering from the insert position then restores it and shifts every later
                // record.
                case CollectionChangeAction.Insert:
                    this[intIndex].SetOwner(this);
                    _UpdateOrdinals(intIndex);
                    break;
                // The removed record is detached, which also sets its Ordinal to -1.
                case CollectionChangeAction.Remove:
                    this[intIndex].SetOwner(null);
                    break;
                case CollectionChangeAction.Clear:
                    for (int intRLoop = 0; intRLoop < Count; intRLoop++)
                    {
                        this[intRLoop].SetOwner(null);
                    }
                    break;
                // Attaches all records first, then renumbers the whole list from 0.
                case CollectionChangeAction.Load:
                    for (int intRLoop = 0; intRLoop < Count; intRLoop++)
                    {
                        this[intRLoop].SetOwner(this);
                    }
                    _UpdateOrdinals(0);
                    break;
                case CollectionChangeAction.Update:
                    _UpdateOrdinals(intIndex);
                    break;
            }

            base.OnCollectionChanged(changeAction, intIndex);
        }

        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex)
        {
            // Only swapped uses a second argument
            if (changeAction == CollectionChangeAction.Swap)
            {
                // Swap is implemented by a Move
                // So we have to tell the client
                // That the index as now changed

                _UpdateOrdinals(Math.Min(intIndex, intOtherIndex));
            }

            base.OnCollectionChanged(changeAction, intIndex, intOtherIndex);
        }

        /// <summary>
        /// Finds the next name.
        /// </summary>
        /// <param name="strName">Name of the STR.</param>
        /// <param name="bTryOrigional">if set to <c>true</c> [b try origional].</param>
        /// <returns></returns>
        private string _FindNextName(string strName, bool bTryOrigional)
        {
            string strNewName;
            int intTryCount;

            // The name is cleaned and trimmed first, so the comparison matches the way ProxyRecord
            // stores names.
            strName = ProxyRecordHelper.CleanName(strName, true);

            // With bTryOrigional set, the plain name is tried first and numbering starts at 2;
            // otherwise numbering starts at 1. For example, when "Proxy" and "Proxy 2" already
            // exist, true gives "Proxy 3".
            if (bTryOrigional)
            {
                intTryCount = 2;
                strNewName = strName;
            }
            else
            {
                intTryCount = 1;
                strNewName = string.Format("{0} {1}", strName, intTryCount++);
            }

            // Keep numbering until the name is not used by another record
            while (Contains(strNewName))
            {
                strNewName = string.Format("{0} {1}", strName, intTryCount++);
            }

            return strNewName;
        }

        /// <summary>
        /// Updates the ordinals from the start index.
        /// </summary>
        /// <param name="intStart">The start.</param>
        private void _UpdateOrdinals(int intStart)
        {
            // Gives each record its index as ordinal; records before intStart are left as they
            // are.
            for (int intLoop = intStart; intLoop < Count; intLoop++)
            {
                this[intLoop].Ordinal = intLoop;
            }
        }

        /// <summary>
        /// Finds the index of the proxy record using the specified Name.
        /// </summary>
        /// <param name="strName">The name of the proxy record.</param>
        /// <returns>The index of the proxy record with the specified Name.</returns>
        private int _FindByName(string strName)
        {
            for (int intLoop = 0; intLoop < Count; intLoop++)
            {
                // string.Compare treats a null name as unequal to any non-null name, so a null
                // name matches only a record whose name is also null.
                if (string.Compare(strName, this[intLoop].Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return intLoop;
                }
            }

            return -1;
        }

        #endregion Implementation
    }
}
