/*
 * Holds the display data for one receipt entry: its type text, transaction type, amount, number,
 * time and success flag, as settable properties with no behaviour.
 */
using Microsoft.Extensions.Logging;
using DranoRen.Services.PaymentApiConnector;
using DranoRen.Services.PaymentApiConnector.Responses;
using DranoRen.ViewModels;

namespace DranoRen.ViewModels;

public class ReceiptItemViewModel
{
    public string Type { get; set; } = string.Empty;

    public TransactionType TransactionType { get; set; }

    public Money Amount { get; set; } = new() { Value = decimal.Zero };

    public string Number { get; set; }

    public DateTime DateTime { get; set; }

    public bool IsSuccess { get; set; }
}
