using Microsoft.Maui.Graphics;
using DranoRen.ViewModels;
using DranoRen.Models;

namespace DranoRen.Controls;

public partial class PrinterPickerView : ContentView
{
	/// <summary>
	/// All layout and bindings live in the XAML; the ViewModel comes from BindingContext.
	/// </summary>
	public PrinterPickerView ()
	{
		InitializeComponent ();
		// Shared view model, so every picker instance shows the same selection.
		BindingContext = AppShell.PrinterPickerViewModel;
	}

	/// <summary>
	/// A picker built before the shell has no shared view model yet; DI holds the same singleton.
	/// </summary>
	public void Initialize(IServiceProvider? services) =>
		BindingContext ??= services?.GetService<PrinterPickerViewModel>();
}
