/*
 * States a card read moves through, from idle to its outcome.
 */
namespace DranoRen.Messages
{
    public enum CardReadingStatus
    {
        Idle,
        Reading,
        Success,
        Cancelled,
        Error
    }
}
