using DranoRen.ViewModels;

namespace DranoRen.Controls;

public partial class TextPromptDialogView : ContentView
{
    /// <summary>
    /// Every instance binds the one shared view model, so all share dialog state.
    /// </summary>
    public TextPromptDialogView()
    {
        InitializeComponent();
        
        // Set binding context to the shared instance
        BindingContext = AppShell.TextPromptDialogViewModel;
    }
}
