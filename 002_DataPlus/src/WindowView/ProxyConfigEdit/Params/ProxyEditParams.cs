/*
 * Carries the records to edit and the save callback into the proxy editor window; Save forwards a
 * collection to that callback when there is one.
 */
using System;
using DataPlus.Engine.ProxyEngine;

namespace DataPlus.WPFGUI.WindowView.ProxyConfigEdit.Params
{
    public class ProxyEditParams
    {
        private readonly ProxyRecordCollection _proxyRecords;

        private readonly Action<ProxyRecordCollection> _actionSave;

        public ProxyEditParams(ProxyRecordCollection proxyRecords, Action<ProxyRecordCollection> actionSave)
        {
            _proxyRecords = proxyRecords;

            _actionSave = actionSave;
        }

        public ProxyRecordCollection ProxyRecords
        {
            get { return _proxyRecords; }
        }

        /// <summary>
        /// Returns false without calling anything when no callback was given, otherwise true once
        /// the callback has returned.
        /// </summary>
        internal bool Save(ProxyRecordCollection newCollection)
        {
            if (_actionSave == null) return false;

            _actionSave(newCollection);

            return true;
        }
    }
}
