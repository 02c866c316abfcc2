/*
 * Binds the page to its injected view model and passes appearing and disappearing on to it; while
 * shown, it asks the view model to read a card once the card-reading overlay reports ready.
 */
using CommunityToolkit.Mvvm.Messaging;
using DranoRen.Messages;
using DranoRen.ViewModels;

namespace DranoRen.Pages;

public partial class CardInfoPage : ContentPage, IRecipient<ViewModelReadyMessage>
{
    private readonly CardInfoPageViewModel _viewModel;

    public CardInfoPage(CardInfoPageViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        BindingContext = _viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Listening only while shown, and dropped again on disappearing, keeps a hidden page from
        // starting a read.
        WeakReferenceMessenger.Default.Register<ViewModelReadyMessage>(this);
        _viewModel.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        WeakReferenceMessenger.Default.UnregisterAll(this);
        _viewModel.OnDisappearing();
    }

    public void Receive(ViewModelReadyMessage message)
    {
        // The page reads a card when opened, once the card-reading overlay is ready to show it.
        if (message.ViewModelType == nameof(ReadCardOverlayViewModel))
        {
            _viewModel.ReadCard();
        }
    }
}
