/*
 * Immutable record pairing a card-reading status with its message and any error.
 */
using System;

namespace DranoRen.Messages;

public record CardReadingState( CardReadingStatus Status, string StatusMessage, Exception? Error );
