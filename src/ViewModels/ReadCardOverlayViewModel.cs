/*
 * Drives a card-reading overlay from messages. Between OnAppearing and OnDisappearing it listens
 * for card-reading state changes and theme image updates, and switches the overlay, the cancel
 * button, the reading flag and the status text, showing an error dialog when reading fails. The
 * Mode setter, the constructor and theme updates all go through UpdateCardImage, so the card
 * picture follows both the mode and the theme. StopReading sends a StopCardReadingMessage in every
 * mode, while CloseOverlay sends it only in authorization mode.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DranoRen.Exceptions;
using DranoRen.Messages;
using DranoRen.Models;
using DranoRen.Services;
using DranoRen.Services.DialogService;

namespace DranoRen.ViewModels;

public partial class ReadCardOverlayViewModel : ViewModelBase, IRecipient<CardReadingStateChangedMessage>, IRecipient<ThemeImagesUpdatedMessage>, IDisposable
{
    private readonly IDialogService _dialogService;
    private readonly IThemeService _themeService;
    /// <summary>
    /// Set while the messenger registrations from OnAppearing are active, so that each OnAppearing
    /// and OnDisappearing pair acts only once.
    /// </summary>
    private bool _isRegistered;
    private OverlayMode _mode;

    /// <summary>
    /// Der Lesemodus. Legt fest, welches Kartenbild angezeigt wird und ob Cancel
    /// das NFC-Lesen stoppt.
    /// </summary>
    public OverlayMode Mode
    {
        get => _mode;
        set
        {
            // An equal value returns early without picking the image again; a real change, such as
            // switching to Authorization, swaps in the auth card image.
            if (_mode == value) return;
            _mode = value;
            UpdateCardImage();
        }
    }

    /// <summary>
    /// Im Autorisierungsmodus beendet Cancel auch das NFC-Lesen
    /// (StopCardReadingMessage). In den anderen Modi schließt Cancel nur das
    /// Overlay.
    /// </summary>
    public bool CancelStopsReading => Mode == OverlayMode.Authorization;

    [ObservableProperty]
    private bool isReading;

    [ObservableProperty]
    private bool showOverlay;

    [ObservableProperty]
    private bool showCancel;

    [ObservableProperty]
    private string statusMessage = "";

    [ObservableProperty]
    private ImageSource nfcCardImageSource = "nfc_card.png";

    public ReadCardOverlayViewModel(IDialogService dialogService, IThemeService themeService)
    {
        _dialogService = dialogService;
        _themeService = themeService;
        // Replaces the field's default picture with the theme's image for the default mode,
        // falling back to the fixed resource when the theme has none.
        UpdateCardImage();
    }

    /// <summary>
    /// Wählt das Kartenbild aus dem ThemeService: im Autorisierungsmodus
    /// das auth_card-Bild, sonst das nfc_card-Bild.
    /// Fehlt im Theme das Mode-spezifische Bild, wird die fest verdrahtete
    /// Standardressource verwendet.
    /// </summary>
    private void UpdateCardImage()
    {
        NfcCardImageSource = Mode == OverlayMode.Authorization
            ? _themeService.AuthCardImage ?? "auth_card.png"
            : _themeService.NfcCardImage ?? "nfc_card.png";
    }

    private string GetReadingStatusMessage()
    {
        return Mode == OverlayMode.Authorization
            ? "Halten Sie die Autorisierungskarte an das Gerät."
            : "Halten Sie die Karte an das Gerät.";
    }

    [RelayCommand]
    public void StopReading()
    {
        // Sends in every mode and leaves ShowOverlay, ShowCancel and IsReading unchanged.
        WeakReferenceMessenger.Default.Send(new StopCardReadingMessage());
    }

    [RelayCommand]
    public void CloseOverlay()
    {
        // In the other modes reading keeps running; only the overlay and the cancel button are
        // hidden, and IsReading keeps its value.
        if (CancelStopsReading)
        {
            WeakReferenceMessenger.Default.Send(new StopCardReadingMessage());
        }
        ShowOverlay = false;
        ShowCancel = false;
    }

    /// <summary>
    /// Klick ins Overlay verbraucht den Tap nur, ohne das Overlay zu schließen.
    /// </summary>
    [RelayCommand]
    public void OverlayTapped()
    {
    }

    public void Receive(CardReadingStateChangedMessage message)
    {
        var state = message.State;

        switch (state.Status)
        {
            case CardReadingStatus.Idle:
                // Idle clears only the text; the visibility flags and IsReading keep their
                // previous values.
                StatusMessage = "";
                break;

            case CardReadingStatus.Reading:
                IsReading = true;
                ShowOverlay = true;
                ShowCancel = true;
                StatusMessage = GetReadingStatusMessage();
                break;

            // Success hides the overlay but leaves IsReading true, unlike Cancelled and Error.
            case CardReadingStatus.Success:
                ShowOverlay = false;
                ShowCancel = false;
                break;

            case CardReadingStatus.Cancelled:
                IsReading = false;
                ShowOverlay = false;
                ShowCancel = false;
                break;

            case CardReadingStatus.Error:
                IsReading = false;
                ShowOverlay = false;
                ShowCancel = false;

                // Both switches classify the same exception. Any other type, and also a null
                // Error, falls through to the generic title and message.
                string errorTitle = state.Error switch
                {
                    NfcNotSupportedException => "NFC nicht unterstützt",
                    NfcNotEnabledException => "NFC deaktiviert",
                    _ => "Fehler beim Lesen der Karte"
                };

                string errorMessage = state.Error switch
                {
                    NfcNotSupportedException => "Karte kann nicht gelesen werden. NFC wird auf diesem Gerät nicht unterstützt.",
                    NfcNotEnabledException => "Karte kann nicht gelesen werden. Bitte aktivieren Sie NFC in den Geräteeinstellungen.",
                    _ => "Ein unbekannter Fehler ist aufgetreten."
                };

                // The dialog task is discarded, so Receive returns without waiting for the user to
                // close the dialog.
                _ = _dialogService.ShowErrorAsync(errorTitle, errorMessage, "OK");
                break;
        }
    }

    public void Receive(ThemeImagesUpdatedMessage message)
    {
        UpdateCardImage();
    }

    public void Dispose()
    {
        // UnregisterAll removes both message registrations in one call, even when OnDisappearing
        // has not run.
        WeakReferenceMessenger.Default.UnregisterAll(this);
        GC.SuppressFinalize(this);
    }

    public override void OnAppearing()
    {
        // Schutz vor doppelter Registrierung, solange OnDisappearing nicht gelaufen ist.
        if (_isRegistered)
        {
            return;
        }
        _isRegistered = true;

        base.OnAppearing();
        WeakReferenceMessenger.Default.Register<CardReadingStateChangedMessage>(this);
        WeakReferenceMessenger.Default.Register<ThemeImagesUpdatedMessage>(this);
        // Readiness is announced only after both registrations, so a recipient that reacts to
        // ViewModelReadyMessage can already reach this instance with state messages.
        WeakReferenceMessenger.Default.Send(new ViewModelReadyMessage(nameof(ReadCardOverlayViewModel)));
    }

    public override void OnDisappearing()
    {
        // Ohne vorheriges OnAppearing wird weder Zustand (ShowOverlay) zurückgesetzt
        // noch abgemeldet.
        if (!_isRegistered)
        {
            return;
        }
        _isRegistered = false;

        base.OnDisappearing();

        // Resets the visible state, so a view shown again does not start with an overlay left over
        // from an earlier reading.
        ShowOverlay = false;
        ShowCancel = false;
        IsReading = false;
        WeakReferenceMessenger.Default.Unregister<CardReadingStateChangedMessage>(this);
        WeakReferenceMessenger.Default.Unregister<ThemeImagesUpdatedMessage>(this);
    }
}
