// Stand-in for CommunityToolkit.Maui's InvertedBoolConverter, IsStringNotNullOrEmptyConverter and
// VariableMultiValueConverter (with MultiBindingCondition), as App.xaml and the views use them.
using System.Globalization;

namespace CommunityToolkit.Maui.Converters;

public class InvertedBoolConverter : IValueConverter
{
    // Both ways invert, so a TwoWay binding through it stays consistent.
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => !(bool)value!;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => !(bool)value!;
}

public class IsStringNotNullOrEmptyConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => !string.IsNullOrEmpty(value as string);

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}

public enum MultiBindingCondition
{
    None,
    All,
    Any
}

public class VariableMultiValueConverter : IMultiValueConverter
{
    public MultiBindingCondition ConditionType { get; set; }

    public object? Convert(object?[]? values, Type targetType, object? parameter, CultureInfo culture)
    {
        // A value that is not (yet) a bool counts as false, as while bindings are still resolving.
        var flags = (values ?? []).Select(v => v is true).ToArray();
        return ConditionType switch
        {
            MultiBindingCondition.All => flags.All(f => f),
            MultiBindingCondition.Any => flags.Any(f => f),
            _ => !flags.Any(f => f)
        };
    }

    public object?[]? ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}
