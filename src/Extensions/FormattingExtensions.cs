/*
 * Formats decimal amounts as text in the current culture. One method gives a bare two-decimal
 * number. Another uses the culture's currency pattern, with the symbol replaced by one chosen from
 * a currency code. The Money overload passes its value and currency to the decimal version.
 */
using DranoRen.Services.PaymentApiConnector.Responses;

namespace DranoRen.Extensions;

public static class FormattingExtensions
{
    public static string FormatAsCurrencyValue(this decimal value)
    {
        // Fixed pattern with no currency symbol: 3.456m gives "3.46", using the culture's decimal
        // separator.
        return value.ToString("0.00", System.Globalization.CultureInfo.CurrentCulture);
    }

    public static string FormatAsCurrencyString(this decimal value, string currencyCode)
    {
        if (string.IsNullOrWhiteSpace(currencyCode))
        {
            throw new ArgumentException("Currency code cannot be null or empty.", nameof(currencyCode));
        }

        // A clone gives a writable copy, so setting the symbol leaves the shared culture format
        // untouched.
        var format = (System.Globalization.NumberFormatInfo)System.Globalization.CultureInfo.CurrentCulture.NumberFormat.Clone();
        format.CurrencySymbol = ResolveCurrencySymbol(currencyCode);

        return value.ToString("C", format);
    }

    public static string FormatAsCurrencyString(this Money money)
    {
        return money.Value.FormatAsCurrencyString(money.Currency);
    }

    private static string ResolveCurrencySymbol(string currencyCode)
    {
        // Matching ignores case, so "eur" gives €. Any other code, such as "USD", is shown as the
        // code itself.
        return currencyCode.ToUpperInvariant() switch
        {
            "EUR" => "€",
            "CHF" => "CHF",
            _ => currencyCode
        };
    }
}
