/*
 * Footer control that shows the installed app's version string.
 */
namespace DranoRen.Controls;

public partial class FooterView : ContentView
{
    public FooterView()
    {
        InitializeComponent();
        // Must follow InitializeComponent, which creates VersionLabel from the XAML.
        VersionLabel.Text = $"Version {AppInfo.VersionString}";
    }
}
