/*
 * Read-only settings for reaching the payment API: its address plus a key and a secret.
 */
using Microsoft.Extensions.Options;
using DranoRen.Services.PaymentApiConnector.Requests;
using DranoRen.Services.PaymentApiConnector.Responses;

using MerchantModels = DranoRen.Models;
using PaymentClient  = DranoRen.Services.PaymentApiConnector;

namespace DranoRen.Services.PaymentApiConnector
{
    public interface IPaymentApiOptions
    {
        string Uri { get; }
        /// <summary>
        /// The key and secret are plain strings; this interface puts no rule on their format.
        /// </summary>
        string ApiKey { get; }
        string Secret { get; }
    }
}
