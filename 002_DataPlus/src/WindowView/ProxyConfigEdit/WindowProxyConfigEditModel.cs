/*
 * Backs the window that edits a list of proxy records. Assigning Parameters loads the caller's
 * records into a private working collection, and a sync adaptor mirrors that collection into
 * ViewProxies for binding. The selected entry decides which panel model PanelItem shows. Commands
 * add, copy, delete, reorder, clear, import and export entries in the working collection, and each
 * collection change refreshes the window title with its changed state. Saving hands the working
 * collection to the callback held by Parameters and then clears the changed state; ConfirmClose
 * offers the same save before the window closes.
 */
using System;
using System.Linq;
using System.Windows.Input;
using DataPlus.Engine.ProxyEngine;
using DataPlus.WPFGUI.WindowView.ProxyConfigEdit.Params;
using DataPlus.WPFGUI.WindowView.ProxyConfigEdit.View;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ListSync;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.Core.WPFGUI.Messages;

namespace DataPlus.WPFGUI.WindowView.ProxyConfigEdit
{
    public class WindowProxyConfigEditModel : BaseWindowViewModel
    {
        /// <summary>
        /// Plain title until ProxyRecord_UpdateTitle replaces it, which happens when Parameters is
        /// set or the collection changes.
        /// </summary>
        string _strInstanceTitle = "Edit Proxy Entries";

        private ProxyEditParams _proxyEditParams;
        /// <summary>
        /// Working collection that all commands edit; its changed state drives the save command,
        /// the title and the close prompt.
        /// </summary>
        private ProxyRecordCollection _recordCollection;

        private ProxyEntry_BaseModel _objPanelModel;
        private ItemSelect<ProxyRecord> _proxyCurrent;
        private BoundItemCollectionSelect<ProxyRecord, ItemEdit<ProxyRecord>> _viewProxies;
        /// <summary>
        /// Keeps _viewProxies in step with _recordCollection, so commands edit only the record
        /// collection and read the matching view items back.
        /// </summary>
        private ObservableToBoundAdaptor<ProxyRecord, ItemEdit<ProxyRecord>> _viewSyncAdaptor;

        private RelayCommand _relayCmdAdd;
        private RelayCommand _relayCmdDelete;
        private RelayCommand _relayCmdMove;
        private RelayCommand _relayCmdCopy;
        private RelayCommand _relayCmdReset;
        private RelayCommand _relayCmdSave;

        private RelayCommand _relayCmdShowGuide;

        private RelayCommand _relayCmdImport;
        private RelayCommand _relayCmdExport;


        public WindowProxyConfigEditModel()
        {
            // Collections to hold data
            _recordCollection = new ProxyRecordCollection();
            // Subscribed here and removed again in DisposeObject; the handler refreshes the title.
            _recordCollection.CollectionChanged += _recordCollection_CollectionChanged;

            // Adaptors
            _viewProxies = new BoundItemCollectionSelect<ProxyRecord, ItemEdit<ProxyRecord>>(record => new ItemEdit<ProxyRecord>(record));
            // Created after both collections because it links them; each record reaching
            // _viewProxies is wrapped by the ItemEdit factory given to its constructor.
            _viewSyncAdaptor = new ObservableToBoundAdaptor<ProxyRecord, ItemEdit<ProxyRecord>>(_recordCollection, _viewProxies, true);
        }

        /// <summary>
        /// Tears down in dependency order: the adaptor stops syncing first, the record collection
        /// loses its handler, and only then is Parameters set to null.
        /// </summary>
        protected override void DisposeObject()
        {
            if (_viewSyncAdaptor != null)
            {
                _viewSyncAdaptor.Dispose();
                _viewSyncAdaptor = null;
            }

            if (_viewProxies != null)
            {
                _viewProxies = null;
            }

            if (_recordCollection != null)
            {
                _recordCollection.CollectionChanged -= _recordCollection_CollectionChanged;
                _recordCollection = null;
            }

            // With _recordCollection and _viewProxies already null, the setter's null-conditional
            // calls skip the clear and reload, CheckSelection returns early and the title is built
            // from a null changed flag.
            Parameters = null;
            base.DisposeObject();
        }

        public string InstanceTitle
        {
            get { return _strInstanceTitle; }
            set { SetAndNotify(ref _strInstanceTitle, value); }
        }

        /// <summary>
        /// Assigning new params replaces the working records with those of the new params, so
        /// unsaved edits to the previous set are dropped.
        /// </summary>
        public ProxyEditParams Parameters
        {
            get { return _proxyEditParams; }

            set
            {
                if (!Equals(_proxyEditParams, value))
                {
                    if (_proxyEditParams != null)
                    {
                        _recordCollection?.Clear();
                    }

                    _proxyEditParams = value;

                    if (_proxyEditParams != null)
                    {
                        _recordCollection?.SetFromCopy(_proxyEditParams.ProxyRecords);
                        // Resetting right after the load makes the loaded records the baseline, so
                        // saving stays disabled and the title unmarked until the user edits
                        // something.
                        _recordCollection?.ResetChanged();
                    }

                    // Selects the first entry when nothing is selected yet, or shows the guide
                    // when the list is empty.
                    CheckSelection(0);
                    ProxyRecord_UpdateTitle();
                    // ViewProxies is only assigned in the constructor and at disposal; raising it
                    // here makes bindings re-read it after the reload.
                    RaisePropertyChanged(nameof(ViewProxies));
                }
            }
        }

        public ProxyEntry_BaseModel PanelItem
        {
            get { return _objPanelModel; }
            set { SetAndNotify(ref _objPanelModel, value); }
        }

        public BoundItemCollectionSelect<ProxyRecord, ItemEdit<ProxyRecord>> ViewProxies
        {
            get { return _viewProxies; }
        }

        /// <summary>
        /// Drives the side panel: no selection, or a selected item without a model, shows the
        /// guide, while a selected record shows the edit panel.
        /// </summary>
        public ItemSelect<ProxyRecord> ProxySelected
        {
            get => _proxyCurrent;
            set
            {
                if (!Equals(_proxyCurrent, value))
                {
                    _proxyCurrent = value;
                    RaisePropertyChanged(nameof(ProxySelected));

                    if (_proxyCurrent?.Model == null)
                    {
                        // An existing guide panel is kept rather than replaced on every deselect.
                        if (!(PanelItem is ProxyEntry_HomeModel))
                        {
                            PanelItem = new ProxyEntry_HomeModel();
                        }
                    }
                    else
                    {
                        // Reuses the current edit panel when there is one, so moving between
                        // entries only swaps its Record, which also moves its record subscription.
                        var viewEdit = PanelItem as ProxyEntry_EditModel;

                        if (viewEdit == null)
                        {
                            viewEdit = new ProxyEntry_EditModel();
                            PanelItem = viewEdit;
                        }

                        viewEdit.Record = _proxyCurrent.Model;
                    }
                }
            }
        }

        #region IProcessOperations

        /// <summary>
        /// For "save", runs the save and returns true; any other parameter returns false without
        /// doing anything.
        /// </summary>
        public bool? CompleteOperation(string parameter)
        {
            switch (parameter)
            {
                case "save":
                    {
                        ProxyRecord_Save();
                        return true;
                    }
            }

            return false;
        }

        /// <summary>
        /// For "save", allowed only while the working collection reports a change; every other
        /// operation is allowed.
        /// </summary>
        public bool CanCompleteOperation(string parameter)
        {
            switch (parameter)
            {
                case "save": return _recordCollection.HasChanged();
            }

            return true;
        }

        /// <summary>
        /// Returns whether the window may close. Without changes it closes at once. With changes
        /// the user is asked: yes saves and closes only if the save went through, no closes without
        /// saving, and cancel keeps the window open.
        /// </summary>
        public bool ConfirmClose()
        {
            bool blnClose = true;

            if (_recordCollection.HasChanged())
            {
                MsgActionConfirmSingle messageConfirm = new MsgActionConfirmSingle()
                {
                    Name = "Confirm Close",
                    Message = "The current Proxy Entries have changed. Would you like to save them?",
                    ShowCancel= true
                };

                // The answer is read from messageConfirm right after SendOne returns, so the reply
                // has to be filled in during that call.
                ZoneApplication.Current.Mediator.SendOne(this, messageConfirm);

                if (messageConfirm.Proceed)
                {
                    // False when Parameters has no save callback, which keeps the window open with
                    // the edits intact.
                    blnClose = ProxyRecord_Save();
                }
                else
                {
                    blnClose = !messageConfirm.Cancelled;
                }
            }

            return blnClose;
        }
        #endregion IProcessOperations

        #region Relay Commands
        public ICommand CommandAdd
        {
            // Each command is created on first access and the same instance is returned
            // afterwards.
            get { return _relayCmdAdd ?? (_relayCmdAdd = new RelayCommand(ActionAdd)); }
        }

        public ICommand CommandDelete
        {
            get { return _relayCmdDelete ?? (_relayCmdDelete = new RelayCommand(ActionDelete, ActionCanDelete)); }
        }

        public ICommand CommandMove
        {
            get { return _relayCmdMove ?? (_relayCmdMove = new RelayCommand(ActionMove, ActionCanMove)); }
        }

        public ICommand CommandCopy
        {
            get { return _relayCmdCopy ?? (_relayCmdCopy = new RelayCommand(ActionCopy, ActionCanCopy)); }
        }

        public ICommand CommandReset
        {
            get { return _relayCmdReset ?? (_relayCmdReset = new RelayCommand(ActionReset, ActionCanReset)); }
        }

        public ICommand CommandSave
        {
            get { return _relayCmdSave ?? (_relayCmdSave = new RelayCommand(ActionSave, ActionCanSave)); }
        }

        public ICommand CommandShowGuide
        {
            get { return _relayCmdShowGuide ?? (_relayCmdShowGuide = new RelayCommand(ActionShowGuide)); }
        }

        public ICommand CommandImport
        {
            get { return _relayCmdImport ?? (_relayCmdImport = new RelayCommand(ActionImport)); }
        }

        public ICommand CommandExport
        {
            get { return _relayCmdExport ?? (_relayCmdExport = new RelayCommand(ActionExport)); }
        }
        #endregion Relay Commands

        #region Actions

        /// <summary>
        /// Appends a record whose name is derived from "New Proxy" and selects it, which opens the
        /// edit panel for it.
        /// </summary>
        private void ActionAdd(object objParam)
        {
            var itemCur = _recordCollection.AddNextName("New Proxy");
            // Looking up the view item by record right after the add needs the adaptor to have
            // already mirrored the new record into _viewProxies.
            ProxySelected = _viewProxies[itemCur];
        }

        /// <summary>
        /// After the user confirms, removes the selected record and selects the entry that took its
        /// place.
        /// </summary>
        private void ActionDelete(object objParam)
        {
            var itemCur = ProxySelected.Model;

            if (itemCur != null)
            {
                var messageConfirm = new MsgActionConfirmSingle()
                {
                    Name = "Confirm Delete Step",
                    Message = "Are you sure you want to delete this Proxy?"
                };

                ZoneApplication.Current.Mediator.SendOne(this, messageConfirm);

                if (messageConfirm.Proceed)
                {
                    var intLast = _recordCollection.IndexOf(itemCur);
                    _recordCollection.RemoveAt(intLast);
                    // Clearing first is required because CheckSelection only picks an entry when
                    // ProxySelected is null.
                    ProxySelected = null;
                    // Example: with three entries, deleting index 2 leaves two, so Math.Min(2, 1)
                    // selects the new last entry at index 1; deleting index 0 selects the entry
                    // that moved up into index 0.
                    CheckSelection(intLast);
                }
            }
        }

        private bool ActionCanDelete(object objParam)
        {
            return ProxySelected != null;
        }

        /// <summary>
        /// Moves each selected entry one place up or down in the record collection; any parameter
        /// other than "up" or "down" does nothing.
        /// </summary>
        private void ActionMove(object objParam)
        {
            switch (objParam as string)
            {
                case "up":
                    // ToList takes all selected indexes before the first move, since each MoveItem
                    // reorders the records that the view selection mirrors.
                    foreach (var intIndex in _viewProxies.GetSelectedIndexes(false).ToList())
                    {
                        _recordCollection.MoveItem(intIndex, -1);
                    }
                    break;
                case "down":
                    foreach (var intIndex in _viewProxies.GetSelectedIndexes(true).ToList())
                    {
                        _recordCollection.MoveItem(intIndex, 1);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns false once disposal has cleared _viewProxies, and for any parameter other than
        /// "up" or "down".
        /// </summary>
        private bool ActionCanMove(object objParam)
        {
            if (_viewProxies == null) { return false; }

            switch (objParam as string)
            {
                case "up":
                    return _viewProxies.SelectionCanMoveUp();
                case "down":
                    return _viewProxies.SelectionCanMoveDown();
            }

            return false;
        }

        /// <summary>
        /// Inserts a new record directly after the selected one, passing the selected record and
        /// its name to InsertNextName, then selects it through the view collection.
        /// </summary>
        private void ActionCopy(object objParam)
        {
            var itemCur = ProxySelected.Model;

            if (itemCur != null)
            {
                var intIndex = _recordCollection.IndexOf(itemCur);
                // Example: with the selected record at index 2, the new record goes in at index 3.
                var itemNew = _recordCollection.InsertNextName(intIndex + 1, itemCur.Name, itemCur);
                _viewProxies.SetSelectedItem(itemNew);
            }
        }

        private bool ActionCanCopy(object objParam)
        {
            return ProxySelected != null;
        }

        /// <summary>
        /// Empties the working collection without reloading from Parameters; the collection change
        /// refreshes the title.
        /// </summary>
        private void ActionReset(object objParam)
        {
            _recordCollection.Clear();
        }

        private bool ActionCanReset(object objParam)
        {
            return true;
        }

        private void ActionSave(object objParam)
        {
            ProxyRecord_Save();
        }

        /// <summary>
        /// Same rule as CanCompleteOperation applies for "save".
        /// </summary>
        private bool ActionCanSave(object obj)
        {
            return _recordCollection.HasChanged();
        }

        private void ActionShowGuide(object objParam)
        {
            // Clearing the selection already shows the guide if an edit panel was showing; the
            // next line then installs a fresh guide panel in every case.
            ProxySelected = null;
            PanelItem = new ProxyEntry_HomeModel();
        }

        /// <summary>
        /// Appends the records of a chosen file to the working collection, keeping the existing
        /// entries.
        /// </summary>
        private void ActionImport(object objParam)
        {
            var messageOpenFile = new MsgShowOpenFile()
            {
                Title = "Import Proxy Entries",
                Filter = "Proxy Files (*.editprof)|*.editprof|All Files (*.*)|*.*",
                InitialDirectory = AppFacilities.GetLastLocation("Application/LastUtilityOpened", Environment.SpecialFolder.Personal)
            };

            if (ZoneApplication.Current.Mediator.SendOne(this, messageOpenFile) && messageOpenFile.Proceed)
            {
                try
                {
                    // The folder is remembered before the file is read, so it is kept even when
                    // reading fails.
                    AppFacilities.UpdateLastLocation("Application/LastUtilityOpened", messageOpenFile.FileName);

                    // A path that does not exist is skipped without any message.
                    if (System.IO.File.Exists(messageOpenFile.FileName))
                    {
                        var objProxyRecords = ProxyRecordCollection.FromFile(messageOpenFile.FileName);

                        foreach (var objRecord in objProxyRecords)
                        {
                            // Each record is added using its own name as the base name for
                            // AddNextName.
                            _recordCollection.AddNextName(objRecord.Name, objRecord);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while reading or adding is shown with the dialog's title instead
                    // of leaving this method.
                    System.Windows.MessageBox.Show(ex.Message, messageOpenFile.Title);
                }
            }
        }

        /// <summary>
        /// Writes the whole working collection to the chosen file; it neither saves through
        /// Parameters nor clears the changed state.
        /// </summary>
        private void ActionExport(object objParam)
        {
            var messageSaveFile = new MsgShowSaveFile()
            {
                Title = "Export Proxy Entries",
                Filter = "Proxy Files (*.editprof)|*.editprof|All Files (*.*)|*.*",
                InitialDirectory = AppFacilities.GetLastLocation("Application/LastUtilityOpened", Environment.SpecialFolder.Personal)
            };

            if (ZoneApplication.Current.Mediator.SendOne(this, messageSaveFile) && messageSaveFile.Proceed)
            {
                // Stored outside the try, so the location is remembered even when writing fails.
                AppFacilities.UpdateLastLocation("Application/LastUtilityOpened", messageSaveFile.FileName);

                try
                {
                    ProxyRecordCollection.ToFile(_recordCollection, messageSaveFile.FileName, true);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message, messageSaveFile.Title);
                }
            }
        }
        #endregion Actions

        #region Support

        private void _recordCollection_CollectionChanged(IObservableCollectionIndexed<ProxyRecord> sender, CollectionChangeEventIndexedEventArgs<ProxyRecord> args)
        {
            // Keeps the title's changed marker in step with the working collection.
            ProxyRecord_UpdateTitle();
        }

        void ProxyRecord_UpdateTitle()
        {
            // The changed flag passed here is null once disposal has cleared _recordCollection.
            InstanceTitle = TitleHelper.MakeWindowTitle("Edit Proxy Entries", _recordCollection?.HasChanged());
        }

        /// <summary>
        /// Requires Parameters to be set. The changed state is cleared only when the callback ran,
        /// so with no callback the window stays marked as changed.
        /// </summary>
        bool ProxyRecord_Save()
        {
            bool blnSaved = false;

            // The callback receives the working collection instance itself.
            if (_proxyEditParams.Save(_recordCollection))
            {
                _recordCollection.ResetChanged();
                blnSaved = true;
            }

            return blnSaved;
        }

        /// <summary>
        /// Does nothing while an entry is selected. Otherwise it selects the entry at intPosition,
        /// clamped to the last index, or shows the guide when the list is empty; for example,
        /// position 5 with three entries selects index 2.
        /// </summary>
        void CheckSelection(int intPosition)
        {
            if (_viewProxies == null) { return; }

            if (ProxySelected == null)
            {
                if (_viewProxies.Count > 0)
                {
                    intPosition = Math.Min(intPosition, _viewProxies.Count - 1);

                    ProxySelected = _viewProxies[intPosition];
                }
                else
                {
                    PanelItem = new ProxyEntry_HomeModel();
                }
            }
        }
        #endregion Support
    }
}
