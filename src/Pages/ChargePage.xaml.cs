/*
 * Binds the charge screen to its view model and, only while the page is shown, listens for ready
 * messages so that a ready read-card overlay starts a card read.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using DranoRen.Messages;
using DranoRen.Services.DialogService;
using DranoRen.ViewModels;

namespace DranoRen.Pages;

public partial class ChargePage : ContentPage, IRecipient<ViewModelReadyMessage>
{
    private readonly ChargePageViewModel _viewModel;
    private readonly IDialogService _dialogService;

    public ChargePage(ChargePageViewModel viewModel, IDialogService dialogService)
    {
        InitializeComponent();
        _viewModel = viewModel;
        _dialogService = dialogService;
        BindingContext = _viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Register to receive messages
        WeakReferenceMessenger.Default.Register<ViewModelReadyMessage>(this);
        // The page registers before the view model starts, so a ready message sent during that
        // start still reaches it.
        _viewModel.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        // Open dialogs are closed as the page leaves.
        _dialogService.CloseAllDialogs();
        base.OnDisappearing();
        // Unregister from messages
        WeakReferenceMessenger.Default.UnregisterAll(this);
        _viewModel.OnDisappearing();
    }

    public void Receive(ViewModelReadyMessage message)
    {
        // Ready messages from any other view model type are ignored.
        if (message.ViewModelType == nameof(ReadCardOverlayViewModel))
        {
            _viewModel.ReadCard();
        }
    }
}
