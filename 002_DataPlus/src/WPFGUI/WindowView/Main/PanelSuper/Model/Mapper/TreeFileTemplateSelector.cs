using System.Windows;
using System.Windows.Controls;

namespace DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model
{
    public class TreeFileTemplateSelector : DataTemplateSelector
    {
        public DataTemplate? FolderTemplate { get; set; }

        public DataTemplate? FileTemplate { get; set; }

        public override DataTemplate? SelectTemplate(object item, DependencyObject container)
        {
            return item is StoreTreeDirectory ? FolderTemplate : FileTemplate;
        }
    }
}
