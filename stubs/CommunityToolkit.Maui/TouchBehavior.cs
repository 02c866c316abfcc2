// Stand-in for CommunityToolkit.Maui's TouchBehavior (with TouchState and
// TouchStateChangedEventArgs from CommunityToolkit.Maui.Core). There is no touch screen here:
// the device stand-in touches the behavior through TouchAsync.
using System.Windows.Input;
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public enum TouchState
    {
        Default,
        Pressed
    }

    public class TouchStateChangedEventArgs(TouchState state) : EventArgs
    {
        public TouchState State { get; } = state;
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    public class TouchBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TouchBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TouchBehavior));

        public static readonly BindableProperty LongPressCommandProperty =
            BindableProperty.Create(nameof(LongPressCommand), typeof(ICommand), typeof(TouchBehavior));

        public static readonly BindableProperty LongPressCommandParameterProperty =
            BindableProperty.Create(nameof(LongPressCommandParameter), typeof(object), typeof(TouchBehavior));

        public static readonly BindableProperty LongPressDurationProperty =
            BindableProperty.Create(nameof(LongPressDuration), typeof(int), typeof(TouchBehavior), 500);

        public ICommand? Command
        {
            get => (ICommand?)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object? CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public ICommand? LongPressCommand
        {
            get => (ICommand?)GetValue(LongPressCommandProperty);
            set => SetValue(LongPressCommandProperty, value);
        }

        public object? LongPressCommandParameter
        {
            get => GetValue(LongPressCommandParameterProperty);
            set => SetValue(LongPressCommandParameterProperty, value);
        }

        /// <summary>Milliseconds a touch must be held to count as a long press.</summary>
        public int LongPressDuration
        {
            get => (int)GetValue(LongPressDurationProperty);
            set => SetValue(LongPressDurationProperty, value);
        }

        public event EventHandler<TouchStateChangedEventArgs>? CurrentTouchStateChanged;

        /// <summary>
        /// One touch held for <paramref name="hold"/>: pressed, then the long-press command if
        /// held at least LongPressDuration, else the tap command, then released.
        /// </summary>
        public async Task TouchAsync(TimeSpan hold)
        {
            CurrentTouchStateChanged?.Invoke(this, new TouchStateChangedEventArgs(TouchState.Pressed));
            // The finger stays down for the hold; awaiting keeps the caller's (main) thread.
            await Task.Delay(hold);

            var longPress = hold >= TimeSpan.FromMilliseconds(LongPressDuration);
            var command = longPress ? LongPressCommand : Command;
            var parameter = longPress ? LongPressCommandParameter : CommandParameter;
            if (command?.CanExecute(parameter) == true)
                command.Execute(parameter);

            CurrentTouchStateChanged?.Invoke(this, new TouchStateChangedEventArgs(TouchState.Default));
        }
    }
}
