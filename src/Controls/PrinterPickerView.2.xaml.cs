using Microsoft.Maui.Graphics;
using DranoRen.ViewModels;
using DranoRen.Models;

namespace DranoRen.Controls;

public partial class PrinterPickerView : ContentView
{
    /// <summary>
    /// All layout and bindings live in the XAML; the ViewModel comes from BindingContext.
    /// </summary>
    public PrinterPickerView()
    {
        InitializeComponent();
    }
}
