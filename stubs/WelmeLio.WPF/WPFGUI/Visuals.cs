// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Extensions
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// the first descendant of type T, depth first; a popup is searched through its child, which lives in a tree of its own
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent is Popup popup)
                return popup.Child as T ?? popup.Child?.FindVisualChild<T>();

            for (int index = 0; index < VisualTreeHelper.GetChildrenCount(parent); index++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, index);
                T found = child as T ?? child.FindVisualChild<T>();
                if (found != null)
                    return found;
            }

            return null;
        }

        /// <summary>
        /// the nearest ancestor of type T
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child == null ? null : VisualTreeHelper.GetParent(child);
            while (parent != null && parent is not T)
                parent = VisualTreeHelper.GetParent(parent);
            return parent as T;
        }
    }
}

namespace WelmeLio.Core.WPFGUI.Visuals.Constant
{
    public enum ColorMode
    {
        Default,
        Light,
        Dark
    }
}

namespace WelmeLio.Core.WPFGUI.Visuals.Interop
{
    public static class IconHelper
    {
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int index, int value);

        /// <summary>
        /// removes the minimise and maximise boxes of the window's title bar
        /// </summary>
        public static void HideMinimizeAndMaximizeBoxes(Window window)
        {
            IntPtr handle = new WindowInteropHelper(window).Handle;
            SetWindowLong(handle, GWL_STYLE, GetWindowLong(handle, GWL_STYLE) & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
        }
    }
}

namespace WelmeLio.Core.WPFGUI.Visuals.Theme.WindowStyle
{
    /// <summary>
    /// A window in the application's theme: a plain window.
    /// </summary>
    public class ThemeWindow : Window
    {
    }
}
