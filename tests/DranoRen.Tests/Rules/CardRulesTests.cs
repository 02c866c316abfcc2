/*
 * Checks the order in which Card's charge and payment validations report problems, and that
 * CanCharge and CanPay agree with them, on cards built by Card with both rights set alike.
 */
using System.Globalization;
using DranoRen.Models;
using Xunit;

namespace DranoRen.Tests.Rules;

public class CardRulesTests
{
    /// <summary>
    /// A limit that is not given stays null, so a card can have no card limit or no monthly limit.
    /// </summary>
    static Card Card(bool allowed, string balance, string? cardLimit = null, string? monthlyRemaining = null) =>
        new("04A1", "1000", "A-1", D(balance), paymentAllowed: allowed, chargeAllowed: allowed,
            new AccountGroups
            {
                Description = "Standard",
                MaxCardLimit = cardLimit is null ? null : D(cardLimit),
                MonthlyTopupRemaining = monthlyRemaining is null ? null : D(monthlyRemaining),
            }, "EUR");

    static decimal D(string s) => decimal.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>
    /// In the fourth case, 80 plus 30 breaks the 100 limit and 30 breaks the monthly 5; the
    /// headrooms are 20 and 5, so 5 is suggested. In the last, 80 plus 20 reaches 100 exactly and
    /// uses the whole monthly 20.
    /// </summary>
    [Theory]
    // Rights come before the amount: a blocked card says so even for 0.
    [InlineData(false, "80", null, null, "0", "Aufladen ist für diese Karte nicht erlaubt.")]
    [InlineData(true, "80", null, null, "0", "Der Betrag muss größer als 0 sein.")]
    [InlineData(true, "80", null, null, "12.345", "Der Betrag kann nur zwei Dezimalstellen haben.")]
    // Both limits broken: the card limit speaks, and the suggestion is the smallest headroom.
    [InlineData(true, "80", "100", "5", "30", "Der Betrag überschreitet das maximale Kartenlimit von €100.00. Maximal mögliche Aufladung: €5.00")]
    [InlineData(true, "80", null, "10", "15", "Der Betrag überschreitet das monatliche Limit. Maximal mögliche Aufladung: €10.00")]
    // Filling the card exactly to its limit is allowed.
    [InlineData(true, "80", "100", "20", "20", null)]
    public void ChargeIsCheckedInOrder(bool allowed, string balance, string? cardLimit, string? monthly, string amount, string? expected)
    {
        using var _ = new InvariantCulture();
        var card = Card(allowed, balance, cardLimit, monthly);

        Assert.Equal(expected, card.ValidateChargeAmount(D(amount))?.ErrorMessage);
        // CanCharge must allow exactly the amounts the validation lets through.
        Assert.Equal(expected is null, card.CanCharge(D(amount)));
    }

    /// <summary>
    /// 80.01 exceeds the 80 balance by one cent; 0.001 has a third decimal place.
    /// </summary>
    [Theory]
    [InlineData(false, "1", "Zahlung ist für diese Karte nicht erlaubt.")]
    [InlineData(true, "-1", "Der Betrag muss größer als 0 sein.")]
    [InlineData(true, "0.001", "Der Betrag kann nur zwei Dezimalstellen haben.")]
    [InlineData(true, "80.01", "Unzureichendes Guthaben. Aktueller Kontostand: €80.00")]
    // Paying the whole balance empties the card and is allowed.
    [InlineData(true, "80", null)]
    public void PaymentIsCheckedInOrder(bool allowed, string amount, string? expected)
    {
        using var _ = new InvariantCulture();
        // Every case runs on a card holding 80.
        var card = Card(allowed, "80");

        Assert.Equal(expected, card.ValidatePaymentAmount(D(amount))?.ErrorMessage);
        Assert.Equal(expected is null, card.CanPay(D(amount)));
    }
}
