/*
 * Query parameters for a paged transaction listing. Refit writes the optional start and end dates
 * to millisecond precision, and paging defaults to page 1 with 50 items.
 */
using System;
using Refit;

namespace DranoRen.Services.PaymentApiConnector
{
    public record GetTransactionsRequest
    {
        [Query(Format = "yyyy-MM-ddTHH:mm:ss.fffZ")]
        public DateTime? StartDate { get; init; } = null;
        [Query(Format = "yyyy-MM-ddTHH:mm:ss.fffZ")]
        public DateTime? EndDate { get; init; } = null;
        public int PageNumber { get; init; } = 1;
        public int PageSize { get; init; } = 50;
    }
}
