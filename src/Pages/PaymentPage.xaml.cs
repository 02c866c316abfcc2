/*
 * Hosts the payment screen, forwarding appearance events to its view model and listening for
 * view-model-ready messages only while shown. When the read-card overlay's view model reports
 * ready, the page asks its view model to read the card.
 */
using CommunityToolkit.Mvvm.Messaging;
using DranoRen.Messages;
using DranoRen.Services.DialogService;
using DranoRen.ViewModels;

namespace DranoRen.Pages;

public partial class PaymentPage : ContentPage, IRecipient<ViewModelReadyMessage>
{
    private readonly PaymentPageViewModel _viewModel;
    private readonly IDialogService _dialogService;

    public PaymentPage(PaymentPageViewModel viewModel, IDialogService dialogService)
    {
        InitializeComponent();
        _viewModel = viewModel;
        _dialogService = dialogService;
        BindingContext = _viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Registration lasts only while visible; OnDisappearing unregisters it.
        WeakReferenceMessenger.Default.Register<ViewModelReadyMessage>(this);
        _viewModel.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        // Open dialogs are closed before the page leaves.
        _dialogService.CloseAllDialogs();
        base.OnDisappearing();
        WeakReferenceMessenger.Default.UnregisterAll(this);
        _viewModel.OnDisappearing();
    }

    public void Receive(ViewModelReadyMessage message)
    {
        // Ready messages from any other view model are ignored.
        if (message.ViewModelType == nameof(ReadCardOverlayViewModel))
        {
            _viewModel.ReadCard();
        }
    }
}
