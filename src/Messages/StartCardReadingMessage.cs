/*
 * Request message with no data of its own; recipients reply with a bool.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DranoRen.Messages;

public class StartCardReadingMessage : RequestMessage<bool>
{
}
