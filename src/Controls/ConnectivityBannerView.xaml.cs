/*
 * Binds the banner to a view model kept in the app shell's resources, and navigates to the
 * configuration route when settings is clicked.
 */
namespace DranoRen.Controls;

public partial class ConnectivityBannerView : ContentView
{
    public ConnectivityBannerView()
    {
        InitializeComponent();

        // If that resource key is absent, the view keeps whatever binding context it inherits.
        if ((Application.Current?.Windows[0].Page as AppShell).Resources.TryGetValue("ConnectivityInfoViewModel", out var viewModel))
        {
            BindingContext = viewModel;
        }
    }

    private async void OnSettingsClicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("ConfigurationPage");
    }
}
