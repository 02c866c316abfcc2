/*
 * Messenger payload carrying a view model type name as a string, exposed as ViewModelType.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DranoRen.Messages;

public class ViewModelReadyMessage : ValueChangedMessage<string>
{
    public string ViewModelType => Value;

    public ViewModelReadyMessage(string viewModelType) : base(viewModelType)
    {
    }
}
