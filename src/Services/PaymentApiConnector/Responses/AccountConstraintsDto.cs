/*
 * Account status and limits sent inside a card response: active and deleted flags, money caps for
 * top-ups and the card limit, and optional date windows for charges and payments.
 */
using System;

namespace DranoRen.Services.PaymentApiConnector.Responses
{
    public record AccountConstraintsDto
    {
        public required string Description { get; init; }
        public bool IsActive { get; init; }
        public bool IsDeleted { get; init; }
        public Money MonthlyTopupRemaining { get; init; }
        public Money MaxCardLimit { get; init; }
        public Money MaxMonthlyTopUp { get; set; }
        public DateOnly? ChargeFrom { get; init; } = null;
        public DateOnly? ChargeTo { get; init; } = null;
        public DateOnly? PaymentFrom { get; init; } = null;
        public DateOnly? PaymentTo { get; init; } = null;
    }
}
