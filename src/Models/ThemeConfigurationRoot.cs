/*
 * Describes the JSON shape of theme and maintenance settings for System.Text.Json; every property
 * is nullable, so sections missing from the JSON stay null.
 */
using System.Text.Json.Serialization;

namespace DranoRen.Models
{
    public record ThemeConfigurationRoot
    {
        [JsonPropertyName("Theme")]
        public ThemeConfiguration? Theme { get; init; }

        [JsonPropertyName("Maintenance")]
        public MaintenanceConfiguration? Maintenance { get; init; }
    }

    /// <summary>
    /// Maintenance notice with a title, a message and an optional From–To time span.
    /// </summary>
    public record MaintenanceConfiguration
    {
        [JsonPropertyName("From")]
        public DateTime? From { get; init; }

        [JsonPropertyName("To")]
        public DateTime? To { get; init; }

        [JsonPropertyName("Title")]
        public string? Title { get; init; }

        [JsonPropertyName("Message")]
        public string? Message { get; init; }
    }

    public record ThemeConfiguration
    {
        /// <summary>
        /// The JSON key is literally "Colors.xml"; it maps to a string-to-string dictionary of
        /// colour entries.
        /// </summary>
        [JsonPropertyName("Colors.xml")]
        public Dictionary<string, string>? Colors { get; init; }

        [JsonPropertyName("Splash")]
        public SplashConfiguration? Splash { get; init; }
    }

    public record SplashConfiguration
    {
        [JsonPropertyName("BaseSize")]
        public string? BaseSize { get; init; }

        [JsonPropertyName("Color")]
        public string? Color { get; init; }
    }
}
