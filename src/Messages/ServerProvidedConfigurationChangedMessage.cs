/*
 * Messenger payload carrying the server-provided configuration along with flags saying which parts
 * changed. Receivers can use the flags to react only to permission, device configuration or client
 * id changes.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using DranoRen.Configuration;

namespace DranoRen.Messages;

public class ServerProvidedConfigurationChangedMessage : ValueChangedMessage<ServerProvidedConfig>
{
    public ServerProvidedConfig ServerProvidedConfig => Value;
    public bool PermissionsChanged { get; }
    public bool DeviceConfigurationChanged { get; }
    public bool ClientIdChanged { get; }

    /// <summary>
    /// clientIdChanged defaults to false when omitted, while both other flags must be passed.
    /// </summary>
    public ServerProvidedConfigurationChangedMessage(ServerProvidedConfig serverProvidedConfig, bool permissionsChanged, bool deviceConfigurationChanged, bool clientIdChanged = false) : base(serverProvidedConfig)
    {
        PermissionsChanged = permissionsChanged;
        DeviceConfigurationChanged = deviceConfigurationChanged;
        ClientIdChanged = clientIdChanged;
    }
}
