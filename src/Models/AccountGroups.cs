/*
 * Account group settings attached to each Card: an active flag, optional money limits and optional
 * charge and payment date windows, all set once at initialization.
 */
using DranoRen.Extensions;
using DranoRen.Services.PaymentApiConnector.Responses;
using System.ComponentModel.DataAnnotations;

namespace DranoRen.Models
{
    public class AccountGroups
    {
        public required string Description { get; init; }
        public bool IsActive { get; init; }
        /// <summary>
        /// Null means no monthly cap; otherwise Card compares a charge amount directly against it.
        /// </summary>
        public decimal? MonthlyTopupRemaining { get; init; }
        public decimal? MaxCardLimit { get; init; }
        public decimal? MaxMonthlyTopUp { get; init; }
        public DateOnly? ChargeFrom { get; init; }
        public DateOnly? ChargeTo { get; init; }
        public DateOnly? PaymentFrom { get; init; }
        public DateOnly? PaymentTo { get; init; }
    }
}
