/*
 * Hosts the app's Shell: it registers shared view models as XAML resources and also exposes them
 * through static properties, registers the detail page routes, and keeps the app bar image in step
 * with the theme. Theme changes arrive as messenger messages that reread the image from the theme
 * service. After each navigation the shell title is copied from the current page.
 */
using DranoRen.Messages;
using DranoRen.Pages;
using DranoRen.Services;
using DranoRen.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using DranoRen.Controls;

namespace DranoRen;

public partial class AppShell: Shell, IRecipient<ThemeImagesUpdatedMessage>
{
   /// <summary>
   /// Each of these stays null until an AppShell is constructed, and each later construction
   /// replaces it; code outside the shell's XAML can reach the same instances through them.
   /// </summary>
   public static ReceiptOverlayViewModel ReceiptOverlayViewModel { get; private set; } = null!;
   public static TextPromptDialogViewModel TextPromptDialogViewModel
   {
      get;
      private set;
   } = null!;

   public static PrinterPickerViewModel PrinterPickerViewModel { get; private set; } = null!;

   private readonly IThemeService _themeService;

   /// <summary>
   /// The default is null and the binding is one-way, so XAML reads this image but never writes it.
   /// </summary>
   public static readonly BindableProperty AppBarImageSourceProperty =
     BindableProperty.Create(
         nameof(AppBarImageSource),
         typeof(ImageSource),
         typeof(AppShell),
         null,
         BindingMode.OneWay);

   public ImageSource? AppBarImageSource
   {
      get => (ImageSource?)GetValue(AppBarImageSourceProperty);
      set => SetValue(AppBarImageSourceProperty, value);
   }

   public AppShell(ConnectivityInfoViewModel connectivityInfoViewModel,
         ReceiptOverlayViewModel receiptOverlayViewModel,
         TextPromptDialogViewModel textPromptDialogViewModel,
         PrinterPickerViewModel printerPickerViewModel)
   {
      InitializeComponent();

      // Get theme service
      _themeService = App.ServiceProvider.GetRequiredService<IThemeService>();

      // Watch for theme changes
      WeakReferenceMessenger.Default.Register<ThemeImagesUpdatedMessage>(this);

      // Sets the first image here because the messenger only reports later theme changes.
      UpdateAppBarImage();

      // These keys let XAML find each view model by name as a resource.
      Resources.Add("ConnectivityInfoViewModel", connectivityInfoViewModel);

      Resources.Add("ReceiptOverlayViewModel", receiptOverlayViewModel);
      ReceiptOverlayViewModel = receiptOverlayViewModel;

      Resources.Add("TextPromptDialogViewModel", textPromptDialogViewModel);
      TextPromptDialogViewModel = textPromptDialogViewModel;

      Resources.Add("PrinterPickerViewModel", printerPickerViewModel);
      PrinterPickerViewModel = printerPickerViewModel;

      RegisterRoutes();
   }

   /// <summary>
   /// The messenger calls this for each ThemeImagesUpdatedMessage sent to the default messenger.
   /// </summary>
   public void Receive(ThemeImagesUpdatedMessage message)
   {
      UpdateAppBarImage();
   }

   private void UpdateAppBarImage()
   {
      // When the theme gives no image, the string converts implicitly to a file image of the
      // bundled app_bar.png.
      AppBarImageSource = _themeService.AppBarImage ?? "app_bar.png";
   }

   private void RegisterRoutes()
   {
      // Routes are keyed by type name, so GoToAsync(nameof(PaymentPage)) pushes a new PaymentPage.
      Routing.RegisterRoute(nameof(PaymentPage), typeof(PaymentPage));
      Routing.RegisterRoute(nameof(ChargePage), typeof(ChargePage));
      Routing.RegisterRoute(nameof(ReceiptsPage), typeof(ReceiptsPage));
      Routing.RegisterRoute(nameof(CardInfoPage), typeof(CardInfoPage));
      Routing.RegisterRoute(nameof(ConfigurationPage), typeof(ConfigurationPage));
      Routing.RegisterRoute(nameof(BarcodeScannerPage), typeof(BarcodeScannerPage));
   }

   /// <summary>
   /// Runs after a navigation completes, so CurrentPage is already the destination page.
   /// </summary>
   private void OnNavigated(object sender, ShellNavigatedEventArgs e)
   {
      UpdateTitle();
   }

   private void UpdateTitle()
   {
      // Update title when page changes
      if (CurrentPage != null && !string.IsNullOrEmpty(CurrentPage.Title))
      {
         Title = CurrentPage.Title;
      }
   }
}
