// Stand-in for the WelmeLio.ApplicationCore library, which is not available: only the members this project calls.
using System;
using System.Diagnostics;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using WelmeLio.ApplicationCore.Boot.Interfaces;

namespace WelmeLio.ApplicationCore.WPF.Dialogs
{
    /// <summary>
    /// The about box of the product it is shown for: the product's about text with its tokens filled.
    /// </summary>
    public class AboutWindow : Window
    {
        public AboutWindow()
        {
            Width = 520;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            DataContextChanged += AboutWindow_DataContextChanged;
        }

        private void AboutWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is not IAppProductService product)
                return;

            Title = "About " + product.ProductName;

            string text = product.GetAboutText()
                .Replace("<%ProductName%>", SecurityElement.Escape(product.ProductName))
                .Replace("<%ProductURL%>", SecurityElement.Escape(product.ProductURL))
                .Replace("<%FeedbackURL%>", SecurityElement.Escape(product.FeedbackURL))
                .Replace("<%CompanyName%>", SecurityElement.Escape(product.CompanyName))
                .Replace("<%CompanyURL%>", SecurityElement.Escape(product.CompanyURL))
                .Replace("<Span", "<Span xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"", StringComparison.Ordinal);

            TextBlock block = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(16) };
            block.Inlines.Add((Span)XamlReader.Parse(text));
            block.AddHandler(Hyperlink.RequestNavigateEvent, new RoutedEventHandler(Hyperlink_RequestNavigate));

            Button close = new Button { Content = "Close", IsCancel = true, IsDefault = true, Width = 80, Margin = new Thickness(16), HorizontalAlignment = HorizontalAlignment.Right };
            StackPanel panel = new StackPanel();
            panel.Children.Add(block);
            panel.Children.Add(close);
            Content = panel;
        }

        private static void Hyperlink_RequestNavigate(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is Hyperlink { NavigateUri: { IsAbsoluteUri: true } uri })
                Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
        }
    }

    /// <summary>
    /// The licence manager of the stand-in: asks the licence service for the product's roles and shows the answer.
    /// </summary>
    public static class LicenseManager
    {
        public static void Show(IAppLicenseService licenses, IAppProductService product)
        {
            bool granted = licenses.RequestLicense(product.ProductCode, product.LicenseRolesRequired, out string message);
            MessageBox.Show("Product: " + product.ProductCode + Environment.NewLine +
                            "Licence roles: " + product.LicenseRolesRequired + Environment.NewLine + Environment.NewLine +
                            (granted ? "Licensed." : message),
                            "Manage Licences", MessageBoxButton.OK, granted ? MessageBoxImage.Information : MessageBoxImage.Warning);
        }
    }
}
