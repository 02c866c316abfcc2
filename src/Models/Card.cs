/*
 * Holds a card's balance, permissions and account group limits, and checks proposed charge and
 * payment amounts against them. FromResponse builds it from a GetCardResponse. The validate
 * methods return a ValidationResult with a German user message for the first failing rule, or
 * ValidationResult.Success. CanCharge and CanPay reduce that result to a bool. After construction,
 * the balance changes only through UpdateBalance, which the validators then read.
 */
using DranoRen.Extensions;
using DranoRen.Services.PaymentApiConnector.Responses;
using System.ComponentModel.DataAnnotations;

namespace DranoRen.Models
{
    public class Card
    {
        public string Uid { get; private set; }
        public string Number { get; private set; }
        public string AccountNumber { get; private set; }
        public decimal CurrentBalance { get; private set; }
        public bool PaymentAllowed { get; private set; }
        public bool ChargeAllowed { get; private set; }
        public AccountGroups Edition { get; private set; }
        public string CurrencyCode { get; private set; }

        public Card(string uid, string number, string accountNumber, decimal currentBalance, bool paymentAllowed, bool chargeAllowed, AccountGroups edition, string currencyCode)
        {
            Uid = uid;
            Number = number;
            AccountNumber = accountNumber;
            CurrentBalance = currentBalance;
            PaymentAllowed = paymentAllowed;
            ChargeAllowed = chargeAllowed;
            Edition = edition;
            CurrencyCode = currencyCode;
        }

        /// <summary>
        /// Checks rules in a fixed order and returns the first failure: charge permission, positive
        /// amount, at most two decimals, card limit, then remaining monthly top-up. A null limit
        /// skips its check.
        /// </summary>
        public ValidationResult ValidateChargeAmount(decimal amount)
        {
            if (!ChargeAllowed)
            {
                return new ValidationResult("Aufladen ist für diese Karte nicht erlaubt.");
            }

            if (amount <= 0)
            {
                return new ValidationResult("Der Betrag muss größer als 0 sein.");
            }

            // Multiplying by 100 must leave no fraction: 12.34 gives 1234 and passes, while 12.345
            // gives 1234.5 and fails.
            if (amount * 100 != Math.Truncate(amount * 100))
            {
                return new ValidationResult("Der Betrag kann nur zwei Dezimalstellen haben.");
            }

            if (Edition.MaxCardLimit.HasValue)
            {
                // The limit applies to the resulting balance: with balance 80 and limit 100, an
                // amount of 30 gives 110 and fails, while 20 gives exactly 100 and passes.
                if (amount + CurrentBalance > Edition.MaxCardLimit.Value)
                {
                    // The suggested maximum also honours the monthly remainder, so it can be below
                    // the limit minus the balance.
                    return new ValidationResult($"Der Betrag überschreitet das maximale Kartenlimit von {Edition.MaxCardLimit.Value.FormatAsCurrencyString(CurrencyCode)}. Maximal mögliche Aufladung: {MaxPossibleChargeAmount(amount).FormatAsCurrencyString(CurrencyCode)}");
                }
            }

            if (Edition.MonthlyTopupRemaining.HasValue)
            {
                if (amount > Edition.MonthlyTopupRemaining.Value)
                {
                    return new ValidationResult("Der Betrag überschreitet das monatliche Limit. Maximal mögliche Aufladung: " + MaxPossibleChargeAmount(amount).FormatAsCurrencyString(CurrencyCode));
                }
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Starts from the requested amount and lowers it to whichever caps are set: balance 80,
        /// limit 100, monthly remaining 15 and a request of 50 give min(50, 20, 15) = 15.
        /// </summary>
        private decimal MaxPossibleChargeAmount(decimal amount)
        {
            decimal maxAmount = amount;

            if (Edition.MaxCardLimit.HasValue)
            {
                maxAmount = Math.Min(maxAmount, Edition.MaxCardLimit.Value - CurrentBalance);
            }

            if (Edition.MonthlyTopupRemaining.HasValue)
            {
                maxAmount = Math.Min(maxAmount, Edition.MonthlyTopupRemaining.Value);
            }

            return maxAmount;
        }

        /// <summary>
        /// True only when ValidateChargeAmount returns ValidationResult.Success.
        /// </summary>
        public bool CanCharge(decimal amount)
        {
            return ValidateChargeAmount(amount) == ValidationResult.Success;
        }

        /// <summary>
        /// Uses the same order as the charge checks, but the last rule compares against the current
        /// balance instead of edition limits.
        /// </summary>
        public ValidationResult ValidatePaymentAmount(decimal amount)
        {
            if (!PaymentAllowed)
            {
                return new ValidationResult("Zahlung ist für diese Karte nicht erlaubt.");
            }

            if (amount <= 0)
            {
                return new ValidationResult("Der Betrag muss größer als 0 sein.");
            }

            if (amount * 100 != Math.Truncate(amount * 100))
            {
                return new ValidationResult("Der Betrag kann nur zwei Dezimalstellen haben.");
            }

            // Paying the full balance is allowed; only amounts strictly above it fail.
            if (amount > CurrentBalance)
            {
                return new ValidationResult("Unzureichendes Guthaben. Aktueller Kontostand: " + CurrentBalance.FormatAsCurrencyString(CurrencyCode));
            }

            return ValidationResult.Success;
        }

        public bool CanPay(decimal amount)
        {
            return ValidatePaymentAmount(amount) == ValidationResult.Success;
        }

        /// <summary>
        /// Takes the value as given, with no check, and later validations use it.
        /// </summary>
        public void UpdateBalance(decimal newBalance)
        {
            CurrentBalance = newBalance;
        }

        /// <summary>
        /// Limits absent in the response become null, which turns their checks off; the currency
        /// code comes from the balance.
        /// </summary>
        public static Card FromResponse(GetCardResponse response)
        {
            var edition = new AccountGroups
            {
                Description = response.Edition.Description,
                IsActive = response.Edition.IsActive,
                MonthlyTopupRemaining = response.Edition.MonthlyTopupRemaining?.Value,
                MaxCardLimit = response.Edition.MaxCardLimit?.Value,
                MaxMonthlyTopUp = response.Edition.MaxMonthlyTopUp?.Value,
                ChargeFrom = response.Edition.ChargeFrom,
                ChargeTo = response.Edition.ChargeTo,
                PaymentFrom = response.Edition.PaymentFrom,
                PaymentTo = response.Edition.PaymentTo
            };

            return new Card(response.CardUid, response.CardNumber, response.AccountNumber, response.CurrentBalance.Value, response.PaymentAllowed, response.ChargeAllowed, edition, response.CurrentBalance.Currency);
        }
    }
}
