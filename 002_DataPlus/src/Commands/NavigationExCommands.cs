/*
 * Defines the routed UI commands that open, close and switch the main window's panels and editors.
 * Each is created once in the static constructor with text, a name equal to its field name, an
 * image key and help text. Three carry key gestures: Ctrl+Shift+E, Ctrl+Shift+D and plain Escape.
 * The main view model toggles the locations panel and opens or closes the detail panel through
 * these commands.
 */
using DataApp.Shared.WPFGUI.Command.Model;

using System.Windows.Input;

namespace DataPlus.WPFGUI.Commands
{
    public static class NavigationExCommands
    {
        public static RoutedUICommandEx MessageBarClose;
        public static RoutedUICommandEx NavigateShowLocations;
        public static RoutedUICommandEx DetailShowDocumentProperties;
        public static RoutedUICommandEx DetailCloseCurrent;
        public static RoutedUICommandEx ProxyConfigEdit;
        public static RoutedUICommandEx DataProfilesEdit;

        static NavigationExCommands()
        {
            // Uses the same close image as the detail-panel and location close commands.
            MessageBarClose = new RoutedUICommandEx("Close Message", nameof(MessageBarClose), typeof(NavigationExCommands))
            {
                ImageResource = "close",
                HelpText = "Close the message bar",
            };
            // The bound action toggles the panel, so the same Ctrl+Shift+E both shows and hides
            // it.
            NavigateShowLocations = new RoutedUICommandEx("Locations", nameof(NavigateShowLocations), typeof(NavigationExCommands))
            {
                InputGestures = { new KeyGesture(Key.E, ModifierKeys.Control | ModifierKeys.Shift) },
                ImageResource = "folder-tree",
                HelpText = "Show or hide the locations panel",
            };
            DetailShowDocumentProperties = new RoutedUICommandEx("Document Properties", nameof(DetailShowDocumentProperties), typeof(NavigationExCommands))
            {
                InputGestures = { new KeyGesture(Key.D, ModifierKeys.Control | ModifierKeys.Shift) },
                ImageResource = "document-properties",
                HelpText = "Show the source and output settings of the document",
            };
            // Escape closes the detail panel; the view model disables it when no detail panel is
            // open.
            DetailCloseCurrent = new RoutedUICommandEx("Close Panel", nameof(DetailCloseCurrent), typeof(NavigationExCommands))
            {
                InputGestures = { new KeyGesture(Key.Escape) },
                ImageResource = "close",
                HelpText = "Close the detail panel",
            };
            // The proxy and data-profile editors have no gesture and are opened only through
            // elements bound to these commands.
            ProxyConfigEdit = new RoutedUICommandEx("Proxies", nameof(ProxyConfigEdit), typeof(NavigationExCommands))
            {
                ImageResource = "network-proxy",
                HelpText = "Edit the proxies the requests are sent through",
            };
            DataProfilesEdit = new RoutedUICommandEx("Data Profiles", nameof(DataProfilesEdit), typeof(NavigationExCommands))
            {
                ImageResource = "data-profile",
                HelpText = "Edit how files of each extension are read",
            };
        }
    }
}
