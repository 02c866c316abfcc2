namespace DranoRen.Controls;

/// <summary>
/// Digits, the decimal comma and delete, editing <see cref="Amount"/> as text. The text is left for
/// the page to parse and check, so the keypad enforces nothing beyond a single comma.
/// </summary>
public partial class NumericKeypadView : ContentView
{
    private const string DECIMAL_SEPARATOR = ",";

    /// <summary>
    /// Two-way by default, because the pages bind it without a mode and read what is typed.
    /// </summary>
    public static readonly BindableProperty AmountProperty =
        BindableProperty.Create(nameof(Amount), typeof(string), typeof(NumericKeypadView), string.Empty, BindingMode.TwoWay);

    public string Amount
    {
        get => (string)GetValue(AmountProperty);
        set => SetValue(AmountProperty, value);
    }

    public NumericKeypadView()
    {
        InitializeComponent();
    }

    private void OnKeyClicked(object? sender, EventArgs e)
    {
        // Disabled buttons raise no clicks; the check also covers a click already on its way.
        if (!IsEnabled || sender is not Button button)
        {
            return;
        }

        var amount = Amount ?? string.Empty;
        var key = button.Text;

        if (key == DECIMAL_SEPARATOR)
        {
            if (amount.Contains(DECIMAL_SEPARATOR))
            {
                return;
            }

            // A leading comma reads as "0,".
            Amount = (amount.Length == 0 ? "0" : amount) + DECIMAL_SEPARATOR;
            return;
        }

        // A lone leading zero is replaced, so "0" then "5" gives "5", not "05".
        Amount = amount == "0" ? key : amount + key;
    }

    private void OnDeleteClicked(object? sender, EventArgs e)
    {
        if (!IsEnabled || string.IsNullOrEmpty(Amount))
        {
            return;
        }

        Amount = Amount[..^1];
    }
}
