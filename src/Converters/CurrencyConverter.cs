/*
 * Formats a Money value for display through its FormatAsCurrencyString extension; conversion is
 * one-way, since ConvertBack throws.
 */
using System.Globalization;
using Microsoft.Maui.Controls;
using DranoRen.Extensions;
using DranoRen.Services.PaymentApiConnector.Responses;

namespace DranoRen.Converters
{
    public class CurrencyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Money money)
            {
                return money.FormatAsCurrencyString();
            }
            // Any other value is shown as its ToString text, and null as an empty string.
            return value?.ToString() ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
