/*
 * Messenger payload carrying a maintenance configuration, exposed under the Maintenance name as
 * well as the base Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using DranoRen.Configuration;
using DranoRen.Models;

namespace DranoRen.Messages;

public class MaintenanceNotificationChangedMessage : ValueChangedMessage<MaintenanceConfiguration>
{
    public MaintenanceConfiguration Maintenance => Value;

    public MaintenanceNotificationChangedMessage(MaintenanceConfiguration maintenance) : base(maintenance)
    {
    }
}
