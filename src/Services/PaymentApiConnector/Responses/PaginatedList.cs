namespace DranoRen.Services.PaymentApiConnector.Responses
{
    public record PaginatedList<T>
    {
        public required IReadOnlyList<T> Items { get; init; }
        /// <summary>
        /// Tells the caller whether asking for the next page number returns more items.
        /// </summary>
        public bool HasNextPage { get; init; }
    }
}
