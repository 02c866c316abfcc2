/*
 * Maps a bound boolean to a status colour. True gives the application resource under the success
 * key, and false the one under the failure key. Each falls back to its fixed hex colour when there
 * is no current application or the resource is missing. Any non-boolean input, including null,
 * returns the fixed failure colour directly, without a resource lookup.
 */
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DranoRen.Converters;

public class BoolToSuccessStatusColorConverter : IValueConverter
{
    public const string COLOR_SUCCESS_KEY = "StatusSuccess";
    public const string COLOR_FAILURE_KEY = "StatusFailure";

    private static readonly Color FallbackSuccessColor = Color.Parse("#45ca69");
    private static readonly Color FallbackFailureColor = Color.Parse("#e74c3c");

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is bool boolValue
            ? (boolValue ? GetSuccessColor() : GetFailureColor())
            : FallbackFailureColor;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    private Color GetSuccessColor()
    {
        // The resource is looked up again on every conversion, and an entry under the key that is
        // not a Color is ignored in favour of the fallback.
        if (Application.Current?.Resources.TryGetValue(COLOR_SUCCESS_KEY, out var color) == true && color is Color mauiColor)
        {
            return mauiColor;
        }
        return FallbackSuccessColor;
    }

    private Color GetFailureColor()
    {
        if (Application.Current?.Resources.TryGetValue(COLOR_FAILURE_KEY, out var color) == true && color is Color mauiColor)
        {
            return mauiColor;
        }
        return FallbackFailureColor;
    }
}
