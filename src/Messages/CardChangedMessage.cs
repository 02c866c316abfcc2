/*
 * Messenger payload carrying a card UID string, exposed as CardUid; the value may be null.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using DranoRen.Configuration;

namespace DranoRen.Messages;

public class CardChangedMessage : ValueChangedMessage<string?>
{
    public string? CardUid => Value;

    public CardChangedMessage(string? value) : base(value)
    {
    }
}
