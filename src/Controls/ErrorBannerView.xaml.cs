using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace DranoRen.Controls;

public partial class ErrorBannerView : Border
{
    /// <summary>
    /// Defaults to an empty string, and the one-way mode lets a bound source set the message
    /// without the control writing it back.
    /// </summary>
    public static readonly BindableProperty ErrorMessageProperty =
        BindableProperty.Create(nameof(ErrorMessage), typeof(string), typeof(ErrorBannerView), string.Empty, BindingMode.OneWay);

    /// <summary>
    /// Defaults to false, so the unboxing cast in the ShowBanner getter never meets a null value.
    /// </summary>
    public static readonly BindableProperty ShowBannerProperty =
        BindableProperty.Create(nameof(ShowBanner), typeof(bool), typeof(ErrorBannerView), false, BindingMode.OneWay);

    /// <summary>
    /// Defaults to null, so the getter returns null until a command is bound or assigned.
    /// </summary>
    public static readonly BindableProperty CloseCommandProperty =
        BindableProperty.Create(nameof(CloseCommand), typeof(ICommand), typeof(ErrorBannerView), null, BindingMode.OneWay);

    public string ErrorMessage
    {
        get => (string)GetValue(ErrorMessageProperty);
        set => SetValue(ErrorMessageProperty, value);
    }

    public bool ShowBanner
    {
        get => (bool)GetValue(ShowBannerProperty);
        set => SetValue(ShowBannerProperty, value);
    }

    public ICommand CloseCommand
    {
        get => (ICommand)GetValue(CloseCommandProperty);
        set => SetValue(CloseCommandProperty, value);
    }

    public ErrorBannerView()
    {
        // Builds the control's visual tree from its paired XAML file.
        InitializeComponent();
    }
}
