/*
 * Tells whether an overlay serves a transaction or an authorization.
 */
namespace DranoRen.Models
{
    public enum OverlayMode
    {
        Transaction,
        Authorization
    }
}
