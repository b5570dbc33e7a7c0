/*
 * Code-behind for the main ribbon window that connects routed commands and window lifecycle events
 * to a WindowMainModel taken from DataContext. The constructor hooks the Loaded, Closing, Closed
 * and DataContextChanged events and installs the placement callback for the process popup. Each
 * DataContext change restores the saved window position and rebuilds every command binding against
 * the new view model. Closing is allowed only when the view model confirms it. Closed saves the
 * position under the same settings path, clears the bindings and unhooks the handlers the
 * constructor attached.
 */
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DataPlus.Engine.Actions.Constant;
using DataPlus.WPFGUI.Commands;
using DataPlus.WPFGUI.ViewModel.Main;
using WelmeLio.ApplicationCore.WPF.Banner.Interfaces;
using WelmeLio.ApplicationCore.WPF.Commands;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using Fluent;

namespace DataPlus.WPFGUI.WindowView.Main
{
    public partial class WindowMain : RibbonWindow, IViewModelContainer, IBannerWindow
    {
        public WindowMain()
        {
            InitializeComponent();

            Loaded      += Window_Loaded;
            Closing     += Window_Closing;
            Closed      += Window_Closed;

            DataContextChanged += Window_DataContextChanged;

            // WPF calls this callback only when the popup's Placement is Custom, and uses it to
            // choose where the popup goes relative to its target.
            popupCurrentProcess.CustomPopupPlacementCallback = GetPopupPlacementProcess;
        }

          /*=============================================================*/

        public WindowMainModel ViewModel => (WindowMainModel)DataContext;
        /// <summary>
        /// Uses "as" rather than a cast, so it yields null instead of throwing when DataContext is
        /// not a WindowMainModel.
        /// </summary>
        public BaseViewModel   LocalViewModel => DataContext as WindowMainModel;

        private void UpdateCommandBindings()
        {
            // Clearing first stops repeated DataContext changes from piling up bindings that still
            // point at an earlier view model.
            CommandBindings.Clear();
            // With no view model the window keeps no bindings at all, so even Exit stays unbound
            // until a model arrives.
            if (ViewModel is null)
                return;

            // Entries for Command Management
            CommandBindings.AddRange(new[]
            {
                 CommandMap.MapTo(NavigationExCommands.    MessageBarClose     , ViewModel.CommandMessageBarClose),
                 CommandMap.MapTo(NavigationExCommands.    NavigateShowLocations     , ViewModel.CommandShowNavigationPanel),
                 CommandMap.MapTo(NavigationExCommands.    DetailShowDocumentProperties     , ViewModel.CommandShowDocumentProperties),
                 CommandMap.MapTo(NavigationExCommands.    DetailCloseCurrent     , ViewModel.CommandDetailCloseCurrent),

                 CommandMap.MapTo(ApplicationExCommands.    LocationOpen    , ViewModel.CommandLocationOpen),
                 CommandMap.MapTo(DataPlusCommands.        DocumentOpen        , ViewModel.CommandDocumentOpen),
                 CommandMap.MapTo(DataPlusCommands.        DocumentReload            , ViewModel.CommandDocumentReload),
                 
                 CommandMap.MapTo(GridViewCommands.        AutoSizeColumnWidth        , ViewModel.CommandGridAutoSizeColumnWidth),
                 CommandMap.MapTo(GridViewCommands.        ZoomIn        , ViewModel.CommandGridZoom, ZoomDirection.In),
                 CommandMap.MapTo(GridViewCommands.        ZoomOut     , ViewModel.CommandGridZoom, ZoomDirection.Out),
                 CommandMap.MapTo(GridViewCommands.        ZoomReset    , ViewModel.CommandGridZoom,ZoomDirection. Reset),
                 CommandMap.MapTo(GridViewCommands.    AutoSizeRowHeightSingle, ViewModel.CommandGridAutoSizeRowHeight, LineSizeMode.Single),
                 CommandMap.MapTo(GridViewCommands.    AutoSizeRowHeightMulti , ViewModel.CommandGridAutoSizeRowHeight, LineSizeMode.Multi ),
                 CommandMap.MapTo(GridViewCommands.    AutoSizeRowHeightWrap  , ViewModel.CommandGridAutoSizeRowHeight, LineSizeMode.Wrap  ),

                
                 CommandMap.MapTo(DataPlusCommands.        ShowGuide    , ViewModel.CommandShowInstruction),
                 CommandMap.MapTo(DataPlusCommands.        OperationStart     , ViewModel.CommandOperationStart),
                 CommandMap.MapTo(DataPlusCommands.        OperationStop     , ViewModel.CommandOperationStop),

                 CommandMap.MapTo(NavigationExCommands.    ProxyConfigEdit     , ViewModel.CommandProxyConfigEdit),
                 CommandMap.MapTo(NavigationExCommands.    DataProfilesEdit     , ViewModel.CommandActionDataProfilesEdit),
                 CommandMap.MapTo(CoreCommands.              Options       , ViewModel.CommandActionOptions),
                 CommandMap.MapTo(CoreCommands.              About         , ViewModel.CommandActionAbout),
                 CommandMap.MapTo(CoreCommands.              CheckNetwork  , ViewModel.CommandCheckNetwork),
                 CommandMap.MapTo(CoreCommands.              CheckVersion  , ViewModel.CommandCheckVersion),
                                  CommandMap.MapTo(CoreCommands.              ManageLicenses      , ViewModel.CommandActionManageLicenses),
                 
                new CommandBinding(CoreCommands.Exit    , ActionExit),
            });
        }

        /// <summary>
        /// Close raises Closing, so exiting through the command still asks the view model for
        /// confirmation.
        /// </summary>
        private void ActionExit(object sender, ExecutedRoutedEventArgs e) { Close(); }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
        
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The close goes ahead only when ConfirmClose returns true; false cancels it.
            e.Cancel = !ViewModel.ConfirmClose();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Saves under the same "Position" settings path that Window_DataContextChanged reads
            // from, so the next start restores this placement.
            new WindowPosition(ViewModel.ViewSettings.AddPath("Position")).WindowToSettings(this);

            CommandBindings.Clear();

            // Unhooks the handlers attached in the constructor so no further events reach this
            // closed window.
            Loaded -= Window_Loaded;
            Closing -= Window_Closing;
            Closed -= Window_Closed;

            DataContextChanged -= Window_DataContextChanged;
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Restores the stored position with 1600 and 1000 passed along, before the command
            // bindings are rebuilt for the new model.
            new WindowPosition(ViewModel.ViewSettings.AddPath("Position")).SettingsToWindow(this, 1600, 1000);
            UpdateCommandBindings();
        }

        private void RecentFileButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The clicked recent-file entry's DataContext is passed as the path; a value that is
            // not a string arrives as null. The application menu is closed afterwards.
            ViewModel.Document_Open(((FrameworkElement)sender).DataContext as string);
            applicationMenu.IsDropDownOpen = false;
        }
        private void buttonMessageHistory_Click(object sender, RoutedEventArgs e)
        {
            // The null-conditional call makes the click do nothing while no view model is set.
            ViewModel?.ShowMessageHistoryPopup(true);
        }


        /// <summary>
        /// WPF tries the returned placements in array order and uses the first that fits on screen;
        /// offsets are measured from the target's top-left corner. For a 200×30 target and a
        /// 300×100 popup, p1 = (-110, 40) puts the popup 10 below the target with its right edge 10
        /// inside the target's right edge. p2 = (-110, -110) is the same but 10 above, p3 = (10,
        /// 40) is below and left-aligned, and p4 = (10, -110) is above and left-aligned.
        /// </summary>
        private CustomPopupPlacement[] GetPopupPlacementProcess(Size popupSize, Size targetSize, Point offset)
        {
            // Bottom
            CustomPopupPlacement p1 = new CustomPopupPlacement(new Point(targetSize.Width - popupSize.Width - 10, targetSize.Height + 10), PopupPrimaryAxis.Vertical);
            CustomPopupPlacement p2 = new CustomPopupPlacement(new Point(targetSize.Width - popupSize.Width - 10, - popupSize.Height - 10), PopupPrimaryAxis.Horizontal);
            CustomPopupPlacement p3 = new CustomPopupPlacement(new Point(10                                    , targetSize.Height + 10), PopupPrimaryAxis.Vertical);
            CustomPopupPlacement p4 = new CustomPopupPlacement(new Point(10                                    , - popupSize.Height - 10), PopupPrimaryAxis.Horizontal);

            // The reversed order makes above-left the first choice, then below-left, then the two
            // right-aligned placements.
            return new[] { p4, p3, p2, p1 };
        }

      
    }
}
