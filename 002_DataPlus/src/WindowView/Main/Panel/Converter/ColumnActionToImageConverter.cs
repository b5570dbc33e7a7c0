using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DataPlus.Engine.Exchange.Merge;
using DataPlus.WPFGUI.WindowView.Main.Constant;

namespace DataPlus.WPFGUI.WindowView.Main.Panel.Converter;

/// <summary>
/// Convert a column action action value into a ImageSource that represents the action taken.
/// </summary>
[ValueConversion(typeof(MessageLevel?), typeof(System.Windows.Media.ImageSource))]
public class ColumnActionToImageConverter : IValueConverter
{
    #region Implementation of IValueConverter

    /// <summary>
    /// Convert a ColumnActionType into a DrawingImage
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        System.Windows.Media.DrawingImage? result = null;

        // Only a MergeColumn is converted. Any other value, including null, gives null.
        if (value is MergeColumn column)
        {
            string? imageRefKey = string.Empty;

            // An output action with no case here leaves the key empty, so no resource is looked
            // up.
            switch (column.OutputAction)
            {
                case MergeColumn.MergeType.Source:
                    imageRefKey = "table-column-small";
                    break;
                case MergeColumn.MergeType.PlusNew:
                    imageRefKey = "button-add-small";
                    break;
                case MergeColumn.MergeType.PlusOverlay:
                    imageRefKey = "table-column-add-small";
                    break;
            }
            
            if (!string.IsNullOrEmpty(imageRefKey))
            {
                // FindResource throws if the key is missing from the resources. The as cast gives
                // null if the resource is not a DrawingImage.
                result = Application.Current.FindResource(imageRefKey) as System.Windows.Media.DrawingImage;
            }
        }

        return result;
    }

    /// <summary>Convert a DrawingImage into a ColumnActionType.
    /// </summary>
    /// <returns>
    /// A converted value. If the method returns null, the valid null value is used.
    /// </returns>
    /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
    /// <exception cref="NotSupportedException"></exception>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // The conversion is one-way only.
        throw new NotSupportedException();
    }

    #endregion
}
