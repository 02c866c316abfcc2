/*
 * Messenger payload announcing an authentication configuration, which may be null, plus whether
 * the initial load is done.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using DranoRen.Configuration;

namespace DranoRen.Messages;

public class AuthenticationConfigurationChangedMessage : ValueChangedMessage<AuthenticationConfig?>
{
    public AuthenticationConfig? AuthenticationConfig => Value;
    /// <summary>
    /// Derived from the value itself: true only when a configuration is present.
    /// </summary>
    public bool HasAuthenticationConfiguration => Value != null;
    public bool InitialLoadDone { get; }

    public AuthenticationConfigurationChangedMessage(AuthenticationConfig? authenticationConfig, bool hasAuthenticationConfiguration, bool initialLoadDone = true) : base(authenticationConfig)
    {
        // Defaults to true when callers omit the argument.
        InitialLoadDone = initialLoadDone;
    }
}
