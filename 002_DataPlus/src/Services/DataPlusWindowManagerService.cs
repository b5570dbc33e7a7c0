/*
 * Tracks open document windows through the located view manager, rebuilding a cached list only
 * when the manager's change count moves, and queues refresh and close-all work onto the UI
 * dispatcher. InitialiseApplication must run first: it locates the view manager and creates the
 * read-only view returned by OpenWindows.
 */
using System.Windows;
using System.Windows.Threading;
using WelmeLio.Core.WPFGUI.Interfaces;
using DataPlus.WPFGUI.Contract;
using DataPlus.WPFGUI.WindowView.Main.Interface;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;
using System.Collections.ObjectModel;

namespace DataPlus.WPFGUI.Services;

public class DataPlusWindowManagerService : IDataPlusWindowManagerService
{
    private          IViewManagerService?   _viewManager;
    private readonly List<IDocumentContainer>  _openWindows = new();
    private ReadOnlyCollection<IDocumentContainer> _openWindowsView;

    /// <summary>
    /// Starts at -1 so the first read rebuilds the list unless the manager's count is also -1.
    /// </summary>
    private int _lastOpenWindowVersion = -1;

    public ReadOnlyCollection<IDocumentContainer> OpenWindows
    {
        get
        {
            if ((_viewManager != null) && (_viewManager.ChangeCount != _lastOpenWindowVersion))
            {
                _lastOpenWindowVersion = _viewManager.ChangeCount;
                _openWindows.Clear();
                _openWindows.AddRange(_viewManager.IterateViewModels<IDocumentContainer>());
            }            
            // Always the same wrapper, so callers holding it see later rebuilds.
            return _openWindowsView;
        }
    }

    public int OpenWindowChangeCount
    {
        get
        {
            // -1 also signals no view manager, e.g. before initialisation or after close.
            if (_viewManager == null)
                return -1;

            return _viewManager.ChangeCount;
        }
    }

    public void RefreshWindowLists()
    {
        // Queued at Background priority, so it runs later on the UI thread after higher-priority
        // work.
        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                                                     (Action)_RefreshWindowLists
                                                   );
    }

    private void _RefreshWindowLists()
    {
        if (_viewManager == null)
            return;

        foreach (var document in _viewManager!.IterateViewModels<IDocumentContainer>())
        {
        }
    }

    public void CloseAllWindows()
    {
        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                                                    (Action)_CloseAllWindows
                                                  );
    }

    private void _CloseAllWindows()
    {
        if (_viewManager == null)
            return;

        // Copies the list first, because closing views may move the change count and a later
        // OpenWindows read would clear and refill the list being walked.
        foreach (var document in OpenWindows.ToList())
        {
            _viewManager!.CloseView<IDocumentContainer>(null, document);
        }
    }

    void IScopeApplication.InitialiseApplication()
    {
        _viewManager = ZoneApplication.Current.Services.Locate<IViewManagerService>();
        _openWindowsView  = new ReadOnlyCollection<IDocumentContainer>(_openWindows);
    }

    void IScopeApplication.StartApplication()
    {
    }

    void IScopeApplication.CloseApplication(Exception? expError)
    {
        // Dropping the manager makes OpenWindows stop rebuilding and the queued actions return
        // early.
        _viewManager = null;
    }
}
