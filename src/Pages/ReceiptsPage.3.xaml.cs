using DranoRen.ViewModels;

namespace DranoRen.Pages;

/// <summary>
/// Page for browsing transaction history.
/// </summary>
public partial class ReceiptsPage : ContentPage
{
    public ReceiptsPage(ReceiptsPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    /// <summary>
    /// Builds the view shown for a single receipt in the list.
    /// </summary>
    private Border CreateReceiptItemView()
    {
        var border = new Border
        {
            Style = GetResource("ReceiptFrameStyle") as Style
        };
        // The border stroke and the status mark share one converter, so both show the same success
        // or failure color.
        border.SetBinding(Border.StrokeProperty,
            new Binding("IsSuccess", converter: GetResource("BoolToSuccessStatusColorConverter") as IValueConverter));

        var tapGesture = new TapGestureRecognizer();
        // The command lives on the page view model, not on the item, so it is reached through the
        // list's BindingContext; the item's own context would not have it.
        tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
            new Binding("BindingContext.ShowReceiptDetailsCommand", source: ReceiptsList));
        // "." passes the whole receipt item as the parameter, so the details command gets the
        // tapped receipt itself.
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        border.GestureRecognizers.Add(tapGesture);

        // Icon and status columns size to their 25-wide labels, and the details column takes the
        // remaining width.
        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };

        var typeIconLabel = new Label
        {
            WidthRequest = 25,
            FontFamily = "FontAwesomeSolid",
            FontSize = 20,
            TextColor = Color.FromArgb("#6C757D"),
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Start,
            Margin = new Thickness(0, 0, 10, 0)
        };
        Grid.SetColumn(typeIconLabel, 0);
        typeIconLabel.SetBinding(Label.TextProperty,
            new Binding("TransactionType", converter: GetResource("TransactionTypeToIconConverter") as IValueConverter));
        grid.Children.Add(typeIconLabel);

        var detailsStack = new VerticalStackLayout
        {
            VerticalOptions = LayoutOptions.Center,
            Spacing = 2
        };
        Grid.SetColumn(detailsStack, 1);

        var dateLabel = new Label
        {
            FontSize = 14,
            FontAttributes = FontAttributes.Bold
        };
        SetThemeColor(dateLabel, Label.TextColorProperty, "OnSurface", "D_OnSurface");
        // Day-first format with a 24-hour clock, e.g. 05.03.2024 14:07.
        dateLabel.SetBinding(Label.TextProperty, new Binding("DateTime", stringFormat: "{0:dd.MM.yyyy HH:mm}"));
        detailsStack.Children.Add(dateLabel);

        var amountRow = new HorizontalStackLayout
        {
            Spacing = 8
        };

        var amountLabel = new Label
        {
            FontSize = 12,
            FontAttributes = FontAttributes.Bold
        };
        SetThemeColor(amountLabel, Label.TextColorProperty, "OnSurface", "D_OnSurface");
        amountLabel.SetBinding(Label.TextProperty,
            new Binding("Amount", converter: GetResource("CurrencyConverter") as IValueConverter));
        amountRow.Children.Add(amountLabel);

        var typeLabel = new Label
        {
            FontSize = 12
        };
        SetThemeColor(typeLabel, Label.TextColorProperty, "OnSurfaceVariantLight", "D_OnSurfaceVariantLight");
        typeLabel.SetBinding(Label.TextProperty, new Binding("Type"));
        amountRow.Children.Add(typeLabel);

        detailsStack.Children.Add(amountRow);
        grid.Children.Add(detailsStack);

        var statusLabel = new Label
        {
            WidthRequest = 25,
            FontFamily = "FontAwesomeSolid",
            FontSize = 18,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End,
            Margin = new Thickness(0, 0, -7, 0)
        };
        Grid.SetColumn(statusLabel, 2);
        statusLabel.SetBinding(Label.TextColorProperty,
            new Binding("IsSuccess", converter: GetResource("BoolToSuccessStatusColorConverter") as IValueConverter));
        statusLabel.SetBinding(Label.TextProperty,
            new Binding("IsSuccess", converter: GetResource("BoolToCheckmarkIconConverter") as IValueConverter));
        grid.Children.Add(statusLabel);

        border.Content = grid;
        return border;
    }

    private void SetThemeColor(BindableObject target, BindableProperty property, string lightKey, string darkKey)
    {
        // Both colors are read once here; changing a resource later does not update the label, but
        // switching the app theme does.
        target.SetAppThemeColor(property, GetResource(lightKey) as Color, GetResource(darkKey) as Color);
    }

    /// <summary>
    /// Page resources are checked before application resources, so a page-level key overrides an
    /// app-wide one with the same name; a missing key yields null, and the "as" casts above then
    /// leave that style, converter or color unset.
    /// </summary>
    private object? GetResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
