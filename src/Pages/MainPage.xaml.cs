/*
 * Binds the main page to its injected view model and passes appearing and disappearing on to it,
 * each after the base handler has run.
 */
using DranoRen.ViewModels;

// In the root namespace because AppShell names it as local:MainPage.
namespace DranoRen;

public partial class MainPage : ContentPage
{
    private readonly MainPageViewModel _viewModel;

    public MainPage(MainPageViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        BindingContext = _viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        _viewModel.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _viewModel.OnDisappearing();
    }
}
