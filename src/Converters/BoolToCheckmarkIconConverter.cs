using System.Globalization;
using Microsoft.Maui.Controls;

namespace DranoRen.Converters;

public class BoolToCheckmarkIconConverter : IValueConverter
{
    public const string CHECK_ICON = "\uf00c"; // fa-check
    public const string TIMES_ICON = "\uf00d"; // fa-times

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Anything that is not true, null included, shows the cross, as the status colour shows
        // failure for it too.
        return value is true ? CHECK_ICON : TIMES_ICON;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
