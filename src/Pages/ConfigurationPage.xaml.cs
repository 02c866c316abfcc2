using DranoRen.ViewModels;

namespace DranoRen.Pages;

public partial class ConfigurationPage : ContentPage
{
    private readonly ConfigurationPageViewModel _viewModel;

    public ConfigurationPage(ConfigurationPageViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        BindingContext = _viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Also runs on the way back from the scanner, which is where a scanned code is applied.
        _viewModel.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _viewModel.OnDisappearing();
    }
}
