/*
 * Picks one of several values written in the converter parameter according to the main display's
 * size in device-independent units, then parses the chosen string into the binding's target type.
 * Convert gets width and height by dividing pixels by density. It then dispatches on whether the
 * parameter contains a colon: positional "a;b" or "a;b;c" lists are keyed on width, and keyed
 * "s:..;m:..;l:.." lists switch to height thresholds when "h:" appears. ConvertValue turns the
 * chosen text into a number, Thickness, GridLength, StackOrientation or Style resource, keeping
 * the raw string when parsing fails. When no value applies, the bound value passes through
 * unchanged.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui;
using System;
using System.Globalization;
using Microsoft.Maui.Devices;

namespace DranoRen.Converters
{
    public class ScreenSizeConverter : IValueConverter
    {
        /// <summary>
        /// Width bands: below 370 is small, 370 up to but not including 500 is medium, and 500 or
        /// more is large.
        /// </summary>
        private const double SMALL_SCREEN_THRESHOLD = 370;
        private const double MEDIUM_SCREEN_THRESHOLD = 500;
        /// <summary>
        /// Height bands, used only by the keyed format: below 700 is small, below 900 is medium,
        /// otherwise large.
        /// </summary>
        private const double SMALL_SCREEN_HEIGHT_THRESHOLD = 700;
        private const double MEDIUM_SCREEN_HEIGHT_THRESHOLD = 900;

        /// <summary>
        /// Virtual so a subclass can supply display data in place of the device's main display.
        /// </summary>
        protected virtual DisplayInfo GetDisplayInfo()
        {
            return DeviceDisplay.Current.MainDisplayInfo;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Without a string parameter, there is nothing to choose from, so the bound value is
            // returned as is.
            if (parameter is not string paramString)
                return value;

            var (screenWidth, screenHeight) = GetScreenDimensions();

            object result = paramString.Contains(':') 
                ? ConvertWithKeyValueFormat(paramString, (screenWidth, screenHeight), targetType)
                : ConvertWithSimpleFormat(paramString, (screenWidth, screenHeight), targetType);

            // A null result comes from an unsupported part count or a missing size key; in that
            // case the bound value is kept.
            return result ?? value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Nullable double and int targets share the non-nullable parsers. Any target type not
        /// listed throws instead of falling back, so an unsupported property type fails when the
        /// binding converts.
        /// </summary>
        protected virtual object ConvertValue(string value, Type targetType)
        {
            return targetType switch
        {
            Type t when t == typeof(double) || t == typeof(double?) => TryParseDouble(value),
            Type t when t == typeof(int) || t == typeof(int?) => TryParseInt(value),
            Type t when t == typeof(Thickness) => ParseThickness(value),
            Type t when t == typeof(GridLength) => ParseGridLength(value),
            Type t when t == typeof(StackOrientation) => ParseStackOrientation(value),
            Type t when t == typeof(Style) => FindStyleResource(value),
            _ => throw new NotImplementedException("The conversion for this type is not implemented.")
        };
    }

        /// <summary>
        /// Invariant culture makes "12.5" parse the same under every UI culture; text that does not
        /// parse comes back as the original string.
        /// </summary>
        private object TryParseDouble(string value) 
            => double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var d) ? d : value;

        private object TryParseInt(string value) 
            => int.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var i) ? i : value;

            /// <summary>
            /// One, two or four comma-separated numbers give a uniform, horizontal/vertical or
            /// left/top/right/bottom Thickness. For example, "10,5" gives left and right 10, and
            /// top and bottom 5. Three parts, or any part that does not parse, return the original
            /// string.
            /// </summary>
            private object ParseThickness(string value)
            {
                var parts = value.Split(',');
                
                if (parts.Length == 1 && double.TryParse(parts[0], NumberStyles.Any, CultureInfo.InvariantCulture, out var uniform))
                {
                    return new Thickness(uniform);
                }
                
                if (parts.Length == 2 && TryParseThickness2Parts(parts, out var horizontal, out var vertical))
                {
                    return new Thickness(horizontal, vertical);
                }
                
                if (parts.Length == 4 && TryParseThickness4Parts(parts, out var left, out var top, out var right, out var bottom))
                {
                    return new Thickness(left, top, right, bottom);
                }
                
                return value;
            }

            private bool TryParseThickness2Parts(string[] parts, out double horizontal, out double vertical)
            {
                // The later TryParse calls may be skipped by the && short-circuit, so this
                // assignment keeps every out parameter definitely assigned.
                horizontal = vertical = 0;
                return double.TryParse(parts[0], NumberStyles.Any, CultureInfo.InvariantCulture, out horizontal) &&
                       double.TryParse(parts[1], NumberStyles.Any, CultureInfo.InvariantCulture, out vertical);
            }

            private bool TryParseThickness4Parts(string[] parts, out double left, out double top, out double right, out double bottom)
            {
                left = top = right = bottom = 0;
                return double.TryParse(parts[0], NumberStyles.Any, CultureInfo.InvariantCulture, out left) &&
                       double.TryParse(parts[1], NumberStyles.Any, CultureInfo.InvariantCulture, out top) &&
                       double.TryParse(parts[2], NumberStyles.Any, CultureInfo.InvariantCulture, out right) &&
                       double.TryParse(parts[3], NumberStyles.Any, CultureInfo.InvariantCulture, out bottom);
            }

        private object ParseGridLength(string value)
        {
            // "auto" is matched case-insensitively; any other text is read as a star or pixel
            // length.
            if (value.Equals("auto", StringComparison.OrdinalIgnoreCase))
                return GridLength.Auto;
                
            if (value.EndsWith("*", StringComparison.Ordinal))
            {
                // A star value with an unparsable number part, such as "x*", returns the original
                // string rather than a default star.
                return ParseStarGridLength(value) ?? (object)value;
            }
            
            if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var pixelValue))
            {
                return new GridLength(pixelValue);
            }
            
            return value;
        }

        private GridLength? ParseStarGridLength(string value)
        {
            // TrimEnd strips every trailing star. So "*" gives 1 star, "2*" gives 2 stars, and
            // "**" behaves like "*".
            var numberPart = value.TrimEnd('*');
            
            if (string.IsNullOrEmpty(numberPart))
                return new GridLength(1, GridUnitType.Star);
            
            if (double.TryParse(numberPart, NumberStyles.Any, CultureInfo.InvariantCulture, out var starValue))
            {
                return new GridLength(starValue, GridUnitType.Star);
            }
            
            return null;
        }

        /// <summary>
        /// Matching is case-insensitive, so "Vertical" and "VERTICAL" both work; other text is
        /// returned unchanged.
        /// </summary>
        private object ParseStackOrientation(string value) => value.ToLowerInvariant() switch
        {
            "vertical" => StackOrientation.Vertical,
            "horizontal" => StackOrientation.Horizontal,
            _ => value
        };

        /// <summary>
        /// The parameter text is used as a resource key in the application's resources; a missing
        /// key or a non-Style entry returns the text itself.
        /// </summary>
        private object FindStyleResource(string value)
        {
            if (Application.Current?.Resources.TryGetValue(value, out var style) == true && style is Style styleResult)
            {
                return styleResult;
            }
            return value;
        }

            private (double Width, double Height) GetScreenDimensions()
            {
                var displayInfo = GetDisplayInfo();
                // Converts pixels to device-independent units. For example, a 1080-pixel width at
                // density 3 gives 360, which falls in the small width band.
                return (displayInfo.Width / displayInfo.Density, displayInfo.Height / displayInfo.Density);
            }

        private object ConvertWithSimpleFormat(string paramString, (double Width, double Height) screenDimensions, Type targetType)
        {
            // Positional format, using width only. With two parts, the first applies below the
            // small threshold and the second otherwise, so "8;16" gives 8 at width 360. Three
            // parts map to small, medium and large. Any other count yields null.
            var parts = paramString.Split(';');
            double screenWidth = screenDimensions.Width;
            double smallScreenThreshold = SMALL_SCREEN_THRESHOLD;
            double mediumScreenThreshold = MEDIUM_SCREEN_THRESHOLD;

            return parts.Length switch
            {
                2 when screenWidth < smallScreenThreshold => ConvertValue(parts[0], targetType),
                2 => ConvertValue(parts[1], targetType),
                3 => GetValueForScreenSize(screenWidth, smallScreenThreshold, mediumScreenThreshold, parts, targetType),
                _ => null
            };
        }

        private object GetValueForScreenSize(double dimension, double smallThreshold, double mediumThreshold, string[] values, Type targetType)
        {
            if (dimension < smallThreshold)
                return ConvertValue(values[0], targetType);
            if (dimension < mediumThreshold)
                return ConvertValue(values[1], targetType);
            return ConvertValue(values[2], targetType);
        }

        /// <summary>
        /// Keyed format. Any "h:" substring, as in "sh:", "mh:" or "lh:", switches every key to
        /// height thresholds, even if other keys use plain s, m or l.
        /// </summary>
        private object ConvertWithKeyValueFormat(string paramString, (double Width, double Height) screenDimensions, Type targetType)
            {
                var (smallValue, mediumValue, largeValue) = ParseKeyValuePairs(paramString);
                var isHeightBased = paramString.Contains("h:");
                
                var screenSize = DetermineScreenSize(screenDimensions, isHeightBased);
                
                return SelectValueForScreenSize(screenSize, (smallValue, mediumValue, largeValue), targetType);
            }

            private (string? Small, string? Medium, string? Large) ParseKeyValuePairs(string paramString)
        {
            var pairs = paramString.Split(';');
            string? smallValue = null, mediumValue = null, largeValue = null;

            foreach (var pair in pairs)
            {
                // Only entries with exactly one colon count, and keys are trimmed and lowercased.
                // "s" and "sh" fill the same slot, a later duplicate overwrites an earlier one,
                // and unknown keys are ignored.
                var parts = pair.Split(':');
                if (parts.Length != 2) continue;

                var key = parts[0].Trim().ToLowerInvariant();
                var value = parts[1].Trim();

                    switch (key)
                    {
                        case "s" or "sh": smallValue = value; break;
                        case "m" or "mh": mediumValue = value; break;
                        case "l" or "lh": largeValue = value; break;
                    }
            }

            return (smallValue, mediumValue, largeValue);
        }

        private ScreenSize DetermineScreenSize((double Width, double Height) screenDimensions, bool isHeightBased)
        {
            var screenDimension = isHeightBased ? screenDimensions.Height : screenDimensions.Width;
            var smallThreshold = isHeightBased ? SMALL_SCREEN_HEIGHT_THRESHOLD : SMALL_SCREEN_THRESHOLD;
            var mediumThreshold = isHeightBased ? MEDIUM_SCREEN_HEIGHT_THRESHOLD : MEDIUM_SCREEN_THRESHOLD;

            if (screenDimension < smallThreshold)
                return ScreenSize.Small;
                
            if (screenDimension < mediumThreshold)
                return ScreenSize.Medium;
                
            return ScreenSize.Large;
        }

        private object SelectValueForScreenSize(
            ScreenSize screenSize,
            (string? Small, string? Medium, string? Large) sizeValues,
            Type targetType)
        {
            // A missing medium value falls back to small, and a missing large value falls back to
            // medium only, not to small. A missing small value has no fallback and yields null.
            // For example, "s:8;l:20" on a medium screen gives 8.
            return screenSize switch
            {
                ScreenSize.Small when sizeValues.Small != null 
                    => ConvertValue(sizeValues.Small, targetType),
                ScreenSize.Medium when sizeValues.Medium != null 
                    => ConvertValue(sizeValues.Medium, targetType),
                ScreenSize.Medium when sizeValues.Small != null 
                    => ConvertValue(sizeValues.Small, targetType),
                ScreenSize.Large when sizeValues.Large != null 
                    => ConvertValue(sizeValues.Large, targetType),
                ScreenSize.Large when sizeValues.Medium != null 
                    => ConvertValue(sizeValues.Medium, targetType),
                _ => null
            };
        }
    }
}
