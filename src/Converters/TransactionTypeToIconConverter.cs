/*
 * Maps a TransactionType to an icon glyph string for display. Deposits get PLUS_CIRCLE_ICON,
 * payments and withdrawals share MINUS_ICON, and any other enum value gets QUESTION_CIRCLE_ICON.
 * The conversion is one-way.
 */
using System.Globalization;
using Microsoft.Maui.Controls;
using DranoRen.Services.PaymentApiConnector;

namespace DranoRen.Converters;

public class TransactionTypeToIconConverter : IValueConverter
{
    public const string PLUS_CIRCLE_ICON = "\uf067";
    public const string MINUS_ICON = "\uf068"; // fa-minus
    public const string QUESTION_CIRCLE_ICON = "\uf059"; // fa-question-circle

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null or a value of another type returns the question glyph instead of throwing, so an
        // unbound item still shows an icon.
        if (value is not TransactionType transactionType)
            return QUESTION_CIRCLE_ICON;

        return transactionType switch
        {
            TransactionType.Payment => MINUS_ICON,
            TransactionType.Deposit => PLUS_CIRCLE_ICON,
            TransactionType.Withdrawal => MINUS_ICON,
            _ => QUESTION_CIRCLE_ICON
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
