/*
 * XAML markup extension that returns a typed value computed by a shared ScreenSizeConverter from
 * the Parameter string. ReturnType picks the target type. Missing or unsupported ReturnType values
 * throw when the value is provided.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using DranoRen.Converters;
using System.Globalization;

namespace DranoRen.Extensions;

/// <summary>
/// Parameter can be given as the extension's unnamed content, and ProvideValue uses no services
/// from the provider.
/// </summary>
[ContentProperty(nameof(Parameter))]
[AcceptEmptyServiceProvider]
public class ScreenSizeExtension : IMarkupExtension
{
    /// <summary>
    /// A single static converter instance is shared by every use of this extension.
    /// </summary>
    private static readonly ScreenSizeConverter _converter = new ScreenSizeConverter();

    public string Parameter { get; set; }
    public string ReturnType { get; set; }

    public object ProvideValue(IServiceProvider serviceProvider)
    {
        if (string.IsNullOrWhiteSpace(ReturnType))
        {
            throw new ArgumentException("ReturnType is required");
        }

        // Matching ignores case, so "Thickness" or "thickness" both map to
        // Microsoft.Maui.Thickness.
        var convertTo = ReturnType.ToLower() switch
        {
            "thickness" => typeof(Microsoft.Maui.Thickness),
            "double" => typeof(double),
            "int" => typeof(int),
            "gridlength" => typeof(Microsoft.Maui.GridLength),
            "stackorientation" => typeof(Microsoft.Maui.Controls.StackOrientation),
            _ => throw new ArgumentException($"Unsupported ReturnType: {ReturnType}. " +
                                           "Supported types are: Thickness, double, int, GridLength, StackOrientation")
        };

        // No bound value exists here, so null is passed and the Parameter string is the
        // converter's only input.
        return _converter.Convert(null, convertTo, Parameter, CultureInfo.CurrentUICulture);
    }
}
