/*
 * Supplies the branded splash page with a bindable image, read from the theme service once when
 * the view model is constructed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls;
using DranoRen.Services;

namespace DranoRen.ViewModels
{
    public partial class BrandedSplashPageViewModel : ViewModelBase
    {
        [ObservableProperty]
        private ImageSource _splashImage;

        public BrandedSplashPageViewModel(IThemeService themeService)
        {
            SplashImage = themeService.SplashImage;
        }
    }
}
