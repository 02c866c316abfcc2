namespace DranoRen.Controls;

public partial class PrinterPickerView : ContentView
{
	public PrinterPickerView ()
	{
		InitializeComponent ();
		// Shared view model, so every picker instance shows the same selection.
		BindingContext = AppShell.PrinterPickerViewModel;
	}
}
