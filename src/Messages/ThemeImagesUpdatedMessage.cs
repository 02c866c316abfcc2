/*
 * Message with no payload; its type alone is the signal to recipients.
 */
namespace DranoRen.Messages;

public class ThemeImagesUpdatedMessage
{
}
