/*
 * Keeps the navigation panel's command bindings in step with whichever view model is its
 * DataContext, and adjusts focus and selection in response to mouse and popup events. Each
 * DataContext change clears every binding and rebuilds them from the new model's commands, so
 * commands from an earlier model do not linger. The other handlers stretch expander headers, focus
 * expanders, select tree items and put a popup's text box into edit mode.
 */
using DataPlus.WPFGUI.Commands;
using WelmeLio.Core.MVVM.Helper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using WelmeLio.Core.WPFGUI.Extensions;

namespace DataPlus.WPFGUI.WindowView.Main.PanelSuper;

/// <summary>
/// Interaction logic for PanelNavigation.xaml
/// </summary>
public partial class PanelNavigation : UserControl
{
    public PanelNavigation()
    {
        InitializeComponent();

        // The first bindings are attached here, when a DataContext arrives; the constructor itself
        // adds none.
        DataContextChanged += Control_DataContextChanged;
    }

    /// <summary>
    /// Null when there is no DataContext or it is of another type, which leaves the control with no
    /// command bindings.
    /// </summary>
    public PanelNavigationModel? ViewModel => DataContext as PanelNavigationModel;

    private void UpdateCommandBindings()
    {
        // Remove existing command bindings in order to associate new ones in updated view model
        CommandBindings.Clear();

        // With no model the binding list stays empty, so none of these commands is handled by this
        // control.
        if (ViewModel == null)
            return;

        CommandBindings.AddRange(new[]
        {
            CommandMap.MapTo(DataPlusCommands.DocumentOpen, ViewModel.CommandDocumentOpen),

            CommandMap.MapTo(ApplicationExCommands.LocationClose, ViewModel.CommandLocationClose, allowDefaultEvent: false),
            CommandMap.MapTo(ApplicationExCommands.LocationRefresh, ViewModel.CommandLocationRefresh, allowDefaultEvent: false),
            CommandMap.MapTo(ApplicationExCommands.LocationReveal, ViewModel.CommandLocationReveal),
            CommandMap.MapTo(ApplicationExCommands.LocationCopyPath, ViewModel.CommandLocationCopyPath, allowDefaultEvent: false),
            CommandMap.MapTo(ApplicationExCommands.LocationCopyPathRelative, ViewModel.CommandLocationCopyPathRelative),
            CommandMap.MapTo(ApplicationExCommands.LocationRename, ViewModel.CommandLocationRename),
            CommandMap.MapTo(ApplicationExCommands.LocationDelete, ViewModel.CommandLocationDelete)
        });
    }

    private void Control_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        UpdateCommandBindings();
    }

    private void Expander_OnLoaded(object sender, RoutedEventArgs e)
    {
        // Stretch Header Horizontally to give greater visual space and access to Tag Change Image visibility
        if (sender is Expander expander)
        {
            // The ContentPresenter found below the expander is treated as its header presenter.
            var headerPresenter = expander.FindVisualChild<ContentPresenter>();
            if (headerPresenter != null)
            {
                headerPresenter.HorizontalAlignment = HorizontalAlignment.Stretch;
            }
        }
    }

    private void Expander_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (sender is Expander control)
        {
            // Focusing during the preview phase moves keyboard focus to the expander before its
            // children handle the click.
            control.Focus();
        }
    }

    /// <summary>
    /// Walks up from the clicked element to its containing TreeViewItem and selects it, so a click
    /// anywhere inside the item's content selects the item.
    /// </summary>
    private void TreeItem_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        // https://stackoverflow.com/questions/2726510/wpf-left-click-doesnt-select-a-treeviewitem
        var element = (sender as FrameworkElement)?.FindVisualParent<TreeViewItem>();
        if (element != null)
        {
            element.IsSelected = true;
        }
    }

    //https://stackoverflow.com/questions/9022713/how-do-i-programmatically-get-text-box-into-edit-mode
    private void PopupEdit_OnOpened(object sender, EventArgs e)
    {
        if (sender is Popup { IsOpen: true } popup)
        {
            // Deferring to Loaded priority lets the popup's content be built first; a search made
            // straight away in Opened may not find the text box yet.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                if (popup.FindVisualChild<TextBox>() is { } texBox)
                {
                    // text box is a child of the popup, so you have to provide the means to track it down
                    texBox.SelectAll();
                    texBox.Focus();
                    // Calling Keyboard.Focus as well as Focus makes the text box take keyboard
                    // input, not only logical focus.
                    Keyboard.Focus(texBox);
                }
            }));
        }
    }
}
