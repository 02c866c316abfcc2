/*
 * Pins converter and formatting rules. ScreenSizeConverter picks a value from its parameter by
 * screen class, currency codes are shown with a symbol, and the status colour converter reads
 * theme colours. The Screen subclass fixes the display metrics so each case controls width, height
 * and density without a device. Culture and Application.Current are process-wide settings, so the
 * tests set them and then restore them.
 */
using System.Globalization;
using DranoRen.Converters;
using DranoRen.Extensions;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Xunit;

namespace DranoRen.Tests.Rules;

public class ConverterRulesTests
{
    sealed class Screen(double widthPx, double heightPx, double density) : ScreenSizeConverter
    {
        /// <summary>
        /// This override is the only source of metrics the converter sees.
        /// </summary>
        protected override DisplayInfo GetDisplayInfo() =>
            new(widthPx, heightPx, density, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
    }

    /// <summary>
    /// Two positional values mean small versus everything else, and three mean small, medium and
    /// large. A keyed size that is missing falls back one step down but never up, which is why
    /// "m:12;l:16" on a small screen gives the input back.
    /// </summary>
    [Theory]
    [InlineData(1080, 2400, 3, null, "bound")]
    // 1080 px at density 3 is 360 units: small.
    [InlineData(1080, 2400, 3, "8;16", 8.0)]
    // Each bound is exclusive: 370 is no longer small, 500 is large.
    [InlineData(370, 800, 1, "8;16", 16.0)]
    [InlineData(370, 800, 1, "8;12;16", 12.0)]
    [InlineData(500, 800, 1, "8;12;16", 16.0)]
    [InlineData(400, 800, 1, "8", "bound")]
    [InlineData(300, 800, 1, "s:8;m:12", 8.0)]
    [InlineData(400, 800, 1, "s:8;m:12;l:16", 12.0)]
    [InlineData(600, 800, 1, "s:8;m:12;l:16", 16.0)]
    // Height keys measure the height against 700 and 900: a narrow but 800 tall screen is medium.
    [InlineData(300, 800, 1, "sh:8;mh:12;lh:16", 12.0)]
    // A missing size steps down one size only.
    [InlineData(400, 800, 1, "s:8", 8.0)]
    [InlineData(600, 800, 1, "s:8;m:12", 12.0)]
    [InlineData(600, 800, 1, "s:8", "bound")]
    [InlineData(300, 800, 1, "m:12;l:16", "bound")]
    public void ScreenSizePicksTheValueForTheScreen(double widthPx, double heightPx, double density, string? parameter, object expected)
    {
        // The value passed in is "bound", so a case that expects "bound" shows the converter
        // returned its input because no entry applied.
        var result = new Screen(widthPx, heightPx, density).Convert("bound", typeof(double), parameter!, CultureInfo.InvariantCulture);

        Assert.Equal(expected, result);
    }

    [Theory]
    [InlineData("eur", "€12.50")]
    [InlineData("chf", "CHF12.50")]
    [InlineData("usd", "usd12.50")]
    public void CurrencyCodesShowTheirSymbol(string code, string expected)
    {
        using var _ = new InvariantCulture();

        // Known codes get their symbol, and CHF is shown in capitals. An unknown code is prefixed
        // exactly as given, in lower case.
        Assert.Equal(expected, 12.5m.FormatAsCurrencyString(code));
    }

    [Fact]
    public void ABlankCurrencyCodeIsRefused()
    {
        Assert.Throws<ArgumentException>(() => 1m.FormatAsCurrencyString(" "));
    }

    [Fact]
    public void StatusColoursComeFromTheThemeForBoolsOnly()
    {
        var converter = new BoolToSuccessStatusColorConverter();
        // The cast makes a non-Color result fail with InvalidCastException.
        Color Convert(object? value) => (Color)converter.Convert(value!, typeof(Color), null!, CultureInfo.InvariantCulture);
        var previous = Application.Current;
        try
        {
            // With no application, built-in fallback colours are expected.
            Application.Current = null;
            Assert.Equal(Color.Parse("#45ca69"), Convert(true));
            Assert.Equal(Color.Parse("#e74c3c"), Convert(false));

            Application.Current = new Application();
            Application.Current.Resources[BoolToSuccessStatusColorConverter.COLOR_SUCCESS_KEY] = Colors.Blue;
            Application.Current.Resources[BoolToSuccessStatusColorConverter.COLOR_FAILURE_KEY] = Colors.Black;
            Assert.Equal(Colors.Blue, Convert(true));
            Assert.Equal(Colors.Black, Convert(false));
            // A non-bool value gets the built-in failure colour, not the theme's Colors.Black.
            Assert.Equal(Color.Parse("#e74c3c"), Convert(null));
        }
        finally
        {
            // Restores the global application so later tests see what they saw before.
            Application.Current = previous;
        }
    }
}
