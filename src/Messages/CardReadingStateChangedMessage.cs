/*
 * Messenger payload that packs a card-reading status, optional status text and optional error into
 * one CardReadingState value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using System;

namespace DranoRen.Messages;

public class CardReadingStateChangedMessage : ValueChangedMessage<CardReadingState>
{
    public CardReadingState State => Value;

    public CardReadingStateChangedMessage(CardReadingStatus status, string? statusMessage, Exception? error = null) : base(new CardReadingState(status, statusMessage, error))
    {
    }
}
