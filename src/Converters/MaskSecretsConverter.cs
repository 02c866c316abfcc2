using System.Globalization;

namespace DranoRen.Converters;

/// <summary>
/// Shows API key and secret masked so they cannot be read off the screen; only the last characters
/// stay visible so the merchant can tell which key is set.
/// </summary>
public class MaskSecretsConverter : IValueConverter
{
    private const int VISIBLE_CHARACTERS = 4;
    private const char MASK_CHARACTER = '*';

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not string secret || secret.Length == 0)
        {
            return value;
        }

        // Short secrets are masked completely, otherwise the visible tail would give most of it
        // away.
        if (secret.Length <= VISIBLE_CHARACTERS * 2)
        {
            return new string(MASK_CHARACTER, secret.Length);
        }

        return new string(MASK_CHARACTER, secret.Length - VISIBLE_CHARACTERS) + secret[^VISIBLE_CHARACTERS..];
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Only shown, never edited: a masked value cannot be turned back into the secret.
        throw new NotImplementedException();
    }
}
