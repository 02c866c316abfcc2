namespace DranoRen.Controls {
    public partial class ReceiptOverlayView : global::Microsoft.Maui.Controls.ContentView {
        
        public ReceiptOverlayView() {
            this.InitializeComponent();
            base.BindingContext = global::DranoRen.AppShell.ReceiptOverlayViewModel;
        }

        /// <summary>
        /// An overlay built before the shell has no shared view model yet; DI holds the same singleton.
        /// </summary>
        public void Initialize(global::System.IServiceProvider? services) =>
            base.BindingContext ??= services?.GetService<global::DranoRen.ViewModels.ReceiptOverlayViewModel>();

        private void OnPrintTouchStateChanged(object sender, global::CommunityToolkit.Maui.Core.TouchStateChangedEventArgs e)
        {
            // Nach dem Ende der Berührung den Druck-Button explizit in den Zustand "Normal" zurücksetzen.
            if (e.State == global::CommunityToolkit.Maui.Core.TouchState.Pressed)
                return;

            Dispatcher.Dispatch(() => global::Microsoft.Maui.Controls.VisualStateManager.GoToState(PrintButton, "Normal"));
        }
    }
}
