using DranoRen.Services.DialogService;
using DranoRen.ViewModels;

namespace DranoRen.Pages;

public partial class ReceiptsPage : ContentPage
{
    private readonly IDialogService _dialogService;

    public ReceiptsPage(ReceiptsPageViewModel viewModel, IDialogService dialogService)
    {
        InitializeComponent();
        _dialogService = dialogService;
        // The view model supplies the page's data and actions.
        this.BindingContext = viewModel;
    }

    protected override void OnDisappearing()
    {
        // Leaving the screen closes all dialogs open through the dialog service.
        _dialogService.CloseAllDialogs();
        base.OnDisappearing();
    }
}
