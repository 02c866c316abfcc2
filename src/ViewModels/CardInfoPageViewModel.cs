/*
 * Drives a page that shows one card's balance, limits and validity dates as display strings. A
 * CardChangedMessage, received while the page is visible, stores the card UID and clears the
 * display. A refresh then fetches the card from the card service, and SetCurrentCard turns it into
 * formatted strings. Messenger registration follows the page lifecycle: OnAppearing registers,
 * OnDisappearing asks for card reading to stop and unregisters, and Dispose unregisters as well.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DranoRen.Extensions;
using DranoRen.Messages;
using DranoRen.Models;
using DranoRen.Services;
using DranoRen.Services.DialogService;
using System;

using System.Threading;
using System.Threading.Tasks;

namespace DranoRen.ViewModels
{
    public partial class CardInfoPageViewModel(ICardService cardService, IDialogService dialogService) : ViewModelBase, IRecipient<CardChangedMessage>, IDisposable
    {
        private readonly ICardService _cardService = cardService;
        private readonly IDialogService _dialogService = dialogService;

        /// <summary>
        /// Set once Dispose has unregistered, so later calls do nothing.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Recomputed on every CurrentCard change through the NotifyPropertyChangedFor attribute
        /// below.
        /// </summary>
        public bool CardIsSet => CurrentCard != null;

        [ObservableProperty] private bool _isRefreshing = false;

        [ObservableProperty] [NotifyPropertyChangedFor(nameof(CardIsSet))] private Card _currentCard;

        /// <summary>
        /// Holds the UID from the last CardChangedMessage; while it is empty, both load commands
        /// return without calling the service.
        /// </summary>
        private string _cardUid = string.Empty;
        [ObservableProperty] private string _cardNumber = string.Empty;
        [ObservableProperty] private string _balance = string.Empty;
        [ObservableProperty] private string _cardLimit = string.Empty;
        [ObservableProperty] private string _monthlyLimit = string.Empty;
        [ObservableProperty] private string _monthlyRemaining = string.Empty;
        /// <summary>
        /// The four date fields use this German placeholder instead of an empty string whenever
        /// there is no date or no card.
        /// </summary>
        [ObservableProperty] private string _chargeFromDate = "Nicht verfügbar";
        [ObservableProperty] private string _chargeToDate = "Nicht verfügbar";
        [ObservableProperty] private string _paymentFromDate = "Nicht verfügbar";
        [ObservableProperty] private string _paymentToDate = "Nicht verfügbar";

        [RelayCommand]
        public void ReadCard()
        {
            // Only broadcasts the request; the read result comes back as a CardChangedMessage,
            // which Receive handles.
            WeakReferenceMessenger.Default.Send(new StartCardReadingMessage());
        }

        [RelayCommand]
        public async Task RefreshCardInfo(CancellationToken ct)
        {
            // Resetting the flag here ends the refresh indicator even when there is no card to
            // load.
            if (string.IsNullOrEmpty(_cardUid))
            {
                IsRefreshing = false;
                return;
            }

            IsRefreshing = true;

            try
            {
                await GetCardInfoAsync(ct);
            }
            finally
            {
                // Cleared in finally so the indicator stops whether loading completes or throws.
                IsRefreshing = false;
            }
        }

        [RelayCommand]
        public async Task GetCardInfoAsync(CancellationToken ct = default)
        {
            // Returns at once while IsBusy is set, so a second request is ignored rather than
            // queued.
            if (IsBusy == true) return;
            if (string.IsNullOrEmpty(_cardUid)) return;

            await IsBusyForAsync(async (t) =>
            {
                try
                {
                    // With no card shown, the display is reset to its placeholders before the
                    // service call.
                    if (CurrentCard == null)
                    {
                        SetCurrentCard(null);
                    }

                    SetCurrentCard(await _cardService.GetCardAsync(_cardUid, t));
                    
                }
                catch (Exception)
                {
                    // Any failure, including cancellation through t, ends in this error dialog
                    // instead of propagating out of the command.
                    await _dialogService.ShowErrorAsync("Fehler", "Karteninformationen konnten nicht geladen werden. Bitte versuchen Sie es erneut.", "OK");
                }
            }, ct);
        }

        public void Receive(CardChangedMessage message)
        {
            _cardUid = message.CardUid;
            // Clearing the card first keeps the old card's figures from showing next to the new
            // UID.
            SetCurrentCard(null);
            IsRefreshing = true;
        }

        public override void OnAppearing()
        {
            WeakReferenceMessenger.Default.Register<CardChangedMessage>(this);
        }

        public override void OnDisappearing()
        {
            // Stops reading and removes all registrations of this instance, so CardChangedMessage
            // is not handled while the page is hidden.
            WeakReferenceMessenger.Default.Send(new StopCardReadingMessage());
            WeakReferenceMessenger.Default.UnregisterAll(this);
        }

        private void SetCurrentCard(Card card)
        {
            CurrentCard = card;

            if (card == null)
            {
                Balance = "";
                CardNumber = "";
                CardLimit = "";
                MonthlyLimit = "";
                MonthlyRemaining = "";
                ChargeFromDate = "Nicht verfügbar";
                ChargeToDate = "Nicht verfügbar";
                PaymentFromDate = "Nicht verfügbar";
                PaymentToDate = "Nicht verfügbar";
                return;
            }

            Balance = card.CurrentBalance.FormatAsCurrencyString(card.CurrencyCode);
            CardNumber = card.Number;
            // A missing limit shows as "~", while a missing remaining amount gives an empty
            // string; a remaining amount is wrapped as "(<amount> mgl.)".
            CardLimit = card.Edition.MaxCardLimit == null ? "~" : card.Edition.MaxCardLimit.Value.FormatAsCurrencyString(card.CurrencyCode);
            MonthlyLimit = card.Edition.MaxMonthlyTopUp == null ? "~" : card.Edition.MaxMonthlyTopUp.Value.FormatAsCurrencyString(card.CurrencyCode);
            MonthlyRemaining = card.Edition.MonthlyTopupRemaining == null ? "" : $"({card.Edition.MonthlyTopupRemaining?.FormatAsCurrencyString(card.CurrencyCode)} mgl.)";
            ChargeFromDate = ToDateStringOrDefault(card.Edition.ChargeFrom);
            ChargeToDate = ToDateStringOrDefault(card.Edition.ChargeTo);
            PaymentFromDate = ToDateStringOrDefault(card.Edition.PaymentFrom);
            PaymentToDate = ToDateStringOrDefault(card.Edition.PaymentTo);
        }

        private string ToDateStringOrDefault(DateOnly? date)
        {
            if (date == null)
                return "Nicht verfügbar";

            // Formats the date as a two-digit day, a two-digit month and a four-digit year,
            // separated by dots.
            return date.Value.ToString("dd.MM.yyyy");
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Runs only on the first Dispose with disposing true; later calls and calls with
            // disposing false change nothing.
            if (!_disposed && disposing)
            {
                WeakReferenceMessenger.Default.UnregisterAll(this);
                _disposed = true;
            }
        }

    }
}
