/*
 * Builds the receipt-history page entirely in code and binds it to the view model passed in as
 * BindingContext. InitializeComponent lays out a pull-to-refresh receipt list with an empty view
 * and a paging footer, plus a connectivity banner, a footer bar and two overlays that cover the
 * whole page. Colors, styles and converters are looked up in the page's own resources first and
 * then in the application's. Scroll movement is turned into scroll-up and scroll-down commands,
 * showing the page starts a refresh, and leaving it closes all dialogs.
 */
using DranoRen.Controls;
using DranoRen.Converters;
using DranoRen.Services;
using DranoRen.Services.DialogService;
using DranoRen.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Shapes;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace DranoRen.Pages;

/// <summary>
/// Page for browsing transaction history.
/// </summary>
public partial class ReceiptsPage : ContentPage
{
    /// <summary>
    /// Used only to close every open dialog when the page disappears.
    /// </summary>
    private readonly IDialogService _dialogService;
    private CollectionView ReceiptsList;
    private ReceiptOverlayView ReceiptOverlayView;
    private PrinterPickerView PrinterPickerView;

    public ReceiptsPage(ReceiptsPageViewModel viewModel, IDialogService dialogService)
    {
        // Must run before anything else here, because it assigns the three view fields that the
        // try block uses.
        InitializeComponent();
        _dialogService = dialogService;
        this.BindingContext = viewModel;

        try
        {
            // May be null if the application has no handler yet; the null is passed unchanged to
            // both Initialize calls.
            var services = Application.Current?.Handler?.MauiContext?.Services;

            ReceiptOverlayView.Initialize(services);
            PrinterPickerView.Initialize(services);

            ReceiptsList.Scrolled += OnReceiptsScrolled;
        }
        catch (Exception ex)
        {
            // Any failure is only logged, so the page still opens, possibly without scroll
            // handling.
            Debug.WriteLine($"❌ Fehler im ReceiptsPage-Konstruktor: {ex.Message}");
        }
    }

    /// <summary>
    /// MemberNotNull lets the constructor use these fields without null checks. Assigning Resources
    /// replaces the whole dictionary, so the only local keys are the two converters and the frame
    /// style; every other key resolves from application resources. Row 0 is shared by the busy
    /// indicator, the list and the banner, and the overlays span both rows. The list asks for more
    /// receipts once 5 or fewer items remain below the visible area.
    /// </summary>
    [MemberNotNull(nameof(ReceiptsList), nameof(ReceiptOverlayView), nameof(PrinterPickerView))]
    private void InitializeComponent()
    {
        Resources = new ResourceDictionary
        {
            { "BoolToCheckmarkIconConverter", new BoolToCheckmarkIconConverter() },
            { "TransactionTypeToIconConverter", new TransactionTypeToIconConverter() }
        };
        Resources.Add("ReceiptFrameStyle", CreateReceiptFrameStyle());

        this.SetAppThemeColor(VisualElement.BackgroundColorProperty, ResourceColor("Surface"), ResourceColor("D_Surface"));
        Title = "Belege";

        var allTrueConverter = FindResource<IMultiValueConverter>("AllTrueValueConverter");
        var invertedBoolConverter = FindResource<IValueConverter>("InvertedBoolConverter");

        var rootGrid = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Star),
                new RowDefinition(new GridLength(40)))
        };

        var busyIndicator = new ActivityIndicator();
        Grid.SetRow(busyIndicator, 0);
        busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
        busyIndicator.SetAppThemeColor(ActivityIndicator.ColorProperty, ResourceColor("OnSurface"), ResourceColor("D_OnSurface"));
        busyIndicator.ZIndex = 10;
        busyIndicator.SetDynamicResource(VisualElement.StyleProperty, "LargeActivityIndicator");
        busyIndicator.SetBinding(VisualElement.IsVisibleProperty, new MultiBinding
        {
            Converter = allTrueConverter,
            Bindings = { new Binding("IsBusy"), new Binding("HasNoReceipts") }
        });
        rootGrid.Children.Add(busyIndicator);

        var contentGrid = new Grid { Padding = new Thickness(15) };

        var refreshView = new RefreshView();
        Grid.SetRow(refreshView, 0);
        refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsRefreshing"));
        refreshView.SetBinding(RefreshView.CommandProperty, new Binding("RefreshReceiptsCommand"));

        ReceiptsList = new CollectionView
        {
            SelectionMode = SelectionMode.Single,
            RemainingItemsThreshold = 5
        };
        ReceiptsList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Receipts"));
        ReceiptsList.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, new Binding("LoadMoreReceiptsCommand"));

        var emptyView = new VerticalStackLayout
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            Spacing = 15
        };
        emptyView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: invertedBoolConverter));

        var emptyIcon = new Label
        {
            FontFamily = "FontAwesomeSolid",
            FontSize = 50,
            Text = "\uF543"
        };
        emptyIcon.SetAppThemeColor(Label.TextColorProperty, ResourceColor("Gray400"), ResourceColor("Gray100"));
        emptyIcon.HorizontalOptions = LayoutOptions.Center;
        emptyView.Children.Add(emptyIcon);

        var emptyText = new Label { Text = "Keine Belege vorhanden" };
        emptyText.SetAppThemeColor(Label.TextColorProperty, ResourceColor("Gray500"), ResourceColor("Gray100"));
        emptyText.FontSize = 16;
        emptyText.HorizontalOptions = LayoutOptions.Center;
        emptyView.Children.Add(emptyText);

        ReceiptsList.EmptyView = emptyView;
        ReceiptsList.ItemTemplate = new DataTemplate(CreateReceiptItemView);

        var listFooter = new VerticalStackLayout();
        listFooter.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasNoReceipts", converter: invertedBoolConverter));
        listFooter.Padding = new Thickness(15);

        var loadMoreIndicator = new ActivityIndicator();
        loadMoreIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
        loadMoreIndicator.SetAppThemeColor(ActivityIndicator.ColorProperty, ResourceColor("OnSurface"), ResourceColor("D_OnSurface"));
        loadMoreIndicator.HeightRequest = 50;
        loadMoreIndicator.VerticalOptions = LayoutOptions.Center;
        loadMoreIndicator.HorizontalOptions = LayoutOptions.Center;
        loadMoreIndicator.SetBinding(VisualElement.IsVisibleProperty, new MultiBinding
        {
            Converter = allTrueConverter,
            Bindings = { new Binding("IsBusy"), new Binding("IsLoadingMore") }
        });
        listFooter.Children.Add(loadMoreIndicator);

        var loadMoreButton = new Button { Text = "Weitere Belege laden" };
        loadMoreButton.SetBinding(Button.CommandProperty, new Binding("LoadMoreReceiptsCommand"));
        loadMoreButton.Margin = new Thickness(0, 10, 0, 0);
        loadMoreButton.SetBinding(VisualElement.IsVisibleProperty, new MultiBinding
        {
            Converter = allTrueConverter,
            Bindings =
            {
                new Binding("HasMoreItems"),
                new Binding("IsLoadingMore", converter: invertedBoolConverter)
            }
        });
        listFooter.Children.Add(loadMoreButton);

        var endOfListLabel = new Label { Text = "Keine weiteren Belege vorhanden" };
        endOfListLabel.SetAppThemeColor(Label.TextColorProperty, ResourceColor("OnSurfaceVariantLight"), ResourceColor("D_OnSurfaceVariantLight"));
        endOfListLabel.FontSize = 14;
        endOfListLabel.HorizontalOptions = LayoutOptions.Center;
        endOfListLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAtEndOfList"));
        endOfListLabel.Margin = new Thickness(0, 10, 0, 0);
        listFooter.Children.Add(endOfListLabel);

        ReceiptsList.Footer = listFooter;
        refreshView.Content = ReceiptsList;
        contentGrid.Children.Add(refreshView);
        rootGrid.Children.Add(contentGrid);

        var connectivityBanner = new ConnectivityBannerView { VerticalOptions = LayoutOptions.Start };
        Grid.SetRow(connectivityBanner, 0);
        rootGrid.Children.Add(connectivityBanner);

        var footerView = new FooterView();
        Grid.SetRow(footerView, 1);
        rootGrid.Children.Add(footerView);

        var receiptOverlay = new ReceiptOverlayView();
        Grid.SetRow(receiptOverlay, 0);
        Grid.SetRowSpan(receiptOverlay, 2);
        Grid.SetColumn(receiptOverlay, 0);
        rootGrid.Children.Add(receiptOverlay);
        ReceiptOverlayView = receiptOverlay;

        var printerPicker = new PrinterPickerView();
        Grid.SetRow(printerPicker, 0);
        Grid.SetRowSpan(printerPicker, 2);
        Grid.SetColumn(printerPicker, 0);
        rootGrid.Children.Add(printerPicker);
        PrinterPickerView = printerPicker;

        Content = rootGrid;
    }

    /// <summary>
    /// The card background is chosen once, from the theme active when the page is built. The
    /// Selected state repeats that background, so selecting a card does not change its color.
    /// </summary>
    private Style CreateReceiptFrameStyle()
    {
        var frameColor = ThemeColor("White", "Gray600");

        var style = new Style(typeof(Border));
        style.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = frameColor });
        style.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 5) });
        style.Setters.Add(new Setter { Property = Border.PaddingProperty, Value = new Thickness(15, 10) });
        style.Setters.Add(new Setter { Property = Border.StrokeShapeProperty, Value = new RoundRectangle { CornerRadius = new CornerRadius(5) } });
        // The item template binds Stroke on each card, and that binding takes precedence over this
        // gray style value.
        style.Setters.Add(new Setter { Property = Border.StrokeProperty, Value = new SolidColorBrush(Color.FromArgb("#e0e0e0")) });

        var commonStates = new VisualStateGroup { Name = "CommonStates" };
        commonStates.States.Add(new VisualState { Name = "Normal" });

        var selectedState = new VisualState { Name = "Selected" };
        selectedState.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = frameColor });
        commonStates.States.Add(selectedState);

        var stateGroups = new VisualStateGroupList();
        stateGroups.Add(commonStates);
        style.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = stateGroups });

        return style;
    }

    /// <summary>
    /// A page entry of the wrong type does not stop the search; the method falls through to
    /// application resources. It returns null if the key is missing or has the wrong type in both
    /// places.
    /// </summary>
    private T? FindResource<T>(string key) where T : class
    {
        if (Resources.TryGetValue(key, out var local) && local is T localValue)
            return localValue;

        var app = Application.Current;
        if (app != null && app.Resources.TryGetValue(key, out var value) && value is T appValue)
            return appValue;

        return null;
    }

    /// <summary>
    /// A missing or wrongly typed color becomes Transparent, so the element is drawn invisible
    /// rather than causing an error.
    /// </summary>
    private Color ResourceColor(string key) => FindResource<Color>(key) ?? Colors.Transparent;

    /// <summary>
    /// RequestedTheme is read at call time, so callers get one fixed color rather than one that
    /// follows theme changes.
    /// </summary>
    private Color ThemeColor(string lightKey, string darkKey) =>
        Application.Current?.RequestedTheme == AppTheme.Dark
            ? ResourceColor(darkKey)
            : ResourceColor(lightKey);

    /// <summary>
    /// Vertical deltas from -10 to 10 inclusive are ignored as jitter. For example, 12 runs the
    /// scroll-down command, -15 runs scroll-up, and 4 runs neither.
    /// </summary>
    private void OnReceiptsScrolled(object? sender, ItemsViewScrolledEventArgs e)
    {
        if (BindingContext is not ReceiptsPageViewModel viewModel)
            return;

        var deltaY = e.VerticalDelta;

        if (deltaY > 10)
            viewModel.OnUserScrollDownCommand.Execute(null);
        else if (deltaY < -10)
            viewModel.OnUserScrollUpCommand.Execute(null);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // No refresh starts while the user is scrolling. The task is discarded, so appearing does
        // not wait for the refresh.
        if (BindingContext is ReceiptsPageViewModel vm && !vm.IsUserScrolling)
            _ = vm.RefreshReceiptsCommand.ExecuteAsync(null);
    }

    protected override void OnDisappearing()
    {
        // Dialogs are closed before the base class handles the disappearance.
        _dialogService.CloseAllDialogs();
        base.OnDisappearing();
    }

    private void CloseOverlay(object? sender, EventArgs e)
    {
        ReceiptOverlayView.IsVisible = false;
    }

    private void ClosePrinterPicker(object? sender, EventArgs e)
    {
        PrinterPickerView.IsVisible = false;
    }

    /// <summary>
    /// Exceptions are caught inside this async void method because the caller has no task to
    /// observe them on.
    /// </summary>
    private async void OnTestTapped(object? sender, EventArgs e)
    {
        var url = new Uri("https://receipt.test.shop.example/?i=RECEIPT_TOKEN_PLACEHOLDER");

        try
        {
            await Browser.Default.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
        }
        catch (Exception ex)
        {
            // If no services or no diagnostics service are available, the error is dropped
            // silently. The logging task is not awaited.
            if (Application.Current?.Handler?.MauiContext?.Services.GetService<IDiagnosticsService>() is { } diagnostics)
                _ = diagnostics.LogExceptionAsync(ex, "Open Receipt URL failed", showToUser: true);
        }
    }

    /// <summary>
    /// Builds the view shown for a single receipt in the list.
    /// </summary>
    private Border CreateReceiptItemView()
    {
        // GetResource returns an untyped object, so a missing key leaves Style null and the card
        // unstyled.
        var border = new Border
        {
            Style = GetResource("ReceiptFrameStyle") as Style
        };
        border.SetBinding(Border.StrokeProperty,
            new Binding("IsSuccess", converter: GetResource("BoolToSuccessStatusColorConverter") as IValueConverter));

        var tapGesture = new TapGestureRecognizer();
        // A card's BindingContext is the receipt itself, so the command is taken from the list's
        // BindingContext, the page view model. The "." binding then passes the tapped receipt as
        // the parameter.
        tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
            new Binding("BindingContext.ShowReceiptDetailsCommand", source: ReceiptsList));
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        border.GestureRecognizers.Add(tapGesture);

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
        // Shows two-digit day and month, four-digit year, and 24-hour time.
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
        // CurrencyConverter is not a page resource, so it must come from the application. If it is
        // absent, the converter is null and the raw Amount text is shown.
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
        // The negative right margin pulls the status icon 7 units into the card's right padding.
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
        // AppThemeColor keeps both colors, so these labels follow later theme changes. A missing
        // key gives null for that theme.
        target.SetAppThemeColor(property, GetResource(lightKey) as Color, GetResource(darkKey) as Color);
    }

    /// <summary>
    /// Untyped counterpart of FindResource: it returns whatever object is stored, with page
    /// resources checked before the application's.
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
