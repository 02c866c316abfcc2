// Stand-in for CommunityToolkit.Maui's AppBuilderExtensions and its XAML namespace mapping:
// the app's XAML names the toolkit by its xmlns, so the converters and behaviors map to it.
using CommunityToolkit.Maui;

[assembly: XmlnsDefinition(Constants.XamlNamespace, "CommunityToolkit.Maui.Converters")]
[assembly: XmlnsDefinition(Constants.XamlNamespace, "CommunityToolkit.Maui.Behaviors")]

namespace CommunityToolkit.Maui;

static class Constants
{
    public const string XamlNamespace = "http://schemas.microsoft.com/dotnet/2022/maui/toolkit";
}

public static class AppBuilderExtensions
{
    /// <summary>
    /// Nothing here needs registering; the call still loads this assembly before App.xaml is
    /// parsed, which the runtime XAML loader needs to find the toolkit's xmlns.
    /// </summary>
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}
