/*
 * Page whose XAML-built layout takes its bindings from the view model passed to the constructor.
 */
using DranoRen.ViewModels;

namespace DranoRen.Pages;

public partial class BrandedSplashPage : ContentPage
{
    public BrandedSplashPage(BrandedSplashPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
