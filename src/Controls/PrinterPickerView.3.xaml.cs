using CommunityToolkit.Maui.Converters;
using DranoRen.Models;
using DranoRen.ViewModels;

namespace DranoRen.Controls;

public partial class PrinterPickerView : ContentView
{
    public PrinterPickerView()
    {
        BuildLayout();
    }

    private void BuildLayout()
    {
        // Every binding here is a bare property name with no Source, so it resolves against the
        // inherited BindingContext; the panel shows nothing useful until a PrinterPickerViewModel
        // is set there.
        this.SetBinding(IsVisibleProperty, nameof(PrinterPickerViewModel.IsVisible));

        // Método de seleção — ecrã de escolha do tipo
        var methodSelection = new VerticalStackLayout { Spacing = 12 };
        methodSelection.SetBinding(VisualElement.IsVisibleProperty, nameof(PrinterPickerViewModel.IsMethodSelectionStep));

        // The PrinterType rides in CommandParameter, so both buttons share one command and the
        // view model tells them apart by that value alone.
        var bluetoothButton = new Button { Text = "Bluetooth", CommandParameter = PrinterType.Bluetooth };
        bluetoothButton.SetBinding(Button.CommandProperty, nameof(PrinterPickerViewModel.SelectPrintMethodCommand));

        var networkButton = new Button { Text = "Rede", CommandParameter = PrinterType.Network };
        networkButton.SetBinding(Button.CommandProperty, nameof(PrinterPickerViewModel.SelectPrintMethodCommand));

        methodSelection.Children.Add(new Label { Text = "Escolha o tipo de impressora", FontAttributes = FontAttributes.Bold });
        methodSelection.Children.Add(bluetoothButton);
        methodSelection.Children.Add(networkButton);

        // Escolha do dispositivo
        var devicePicker = new VerticalStackLayout { Spacing = 12 };
        devicePicker.SetBinding(VisualElement.IsVisibleProperty, nameof(PrinterPickerViewModel.IsDevicePickerStep));

        var optionsHeader = new Label { Text = "Impressoras disponíveis", VerticalOptions = LayoutOptions.Center };
        optionsHeader.SetBinding(VisualElement.IsVisibleProperty, nameof(PrinterPickerViewModel.HasOptions));

        var busyIndicator = new ActivityIndicator { HeightRequest = 24, WidthRequest = 24 };
        busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(PrinterPickerViewModel.IsBusy));

        var refreshButton = new Button { Text = "Atualizar" };
        refreshButton.SetBinding(Button.CommandProperty, nameof(PrinterPickerViewModel.RefreshOptionsCommand));

        var header = new HorizontalStackLayout { Spacing = 8 };
        header.Children.Add(optionsHeader);
        header.Children.Add(busyIndicator);
        header.Children.Add(refreshButton);

        var optionsList = new CollectionView
        {
            SelectionMode = SelectionMode.Single,
            ItemTemplate = new DataTemplate(() =>
            {
                var optionLabel = new Label { Padding = new Thickness(8) };
                // Binds to the item itself, so each row shows the option's ToString() text.
                optionLabel.SetBinding(Label.TextProperty, ".");
                return optionLabel;
            })
        };
        optionsList.SetBinding(ItemsView.ItemsSourceProperty, nameof(PrinterPickerViewModel.Options));
        // TwoWay so a tap in the list writes SelectedOption back to the view model; a OneWay
        // binding would leave the selection visible but never reach Confirm.
        optionsList.SetBinding(SelectableItemsView.SelectedItemProperty, nameof(PrinterPickerViewModel.SelectedOption), BindingMode.TwoWay);

        var statusLabel = new Label();
        statusLabel.SetBinding(Label.TextProperty, nameof(PrinterPickerViewModel.StatusMessage));
        // Hides the label for both null and empty messages, so clearing StatusMessage to either
        // removes the blank gap it would leave.
        statusLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(PrinterPickerViewModel.StatusMessage), converter: new IsStringNotNullOrEmptyConverter());

        var rememberCheckBox = new CheckBox();
        rememberCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(PrinterPickerViewModel.RememberChoice), BindingMode.TwoWay);

        var rememberLabel = new Label { Text = "Lembrar esta escolha", VerticalOptions = LayoutOptions.Center };
        var rememberTap = new TapGestureRecognizer();
        // Tapping the text runs a command instead of touching the CheckBox, so the toggle must
        // change RememberChoice for the box to follow through its TwoWay binding.
        rememberTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(PrinterPickerViewModel.ToggleRememberChoiceCommand));
        rememberLabel.GestureRecognizers.Add(rememberTap);

        // Bolds the label while RememberChoice is true, mirroring the checkbox state in the text.
        var rememberTrigger = new DataTrigger(typeof(Label))
        {
            Binding = new Binding(nameof(PrinterPickerViewModel.RememberChoice)),
            Value = true
        };
        rememberTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
        rememberLabel.Triggers.Add(rememberTrigger);

        var rememberRow = new HorizontalStackLayout { Spacing = 4 };
        rememberRow.Children.Add(rememberCheckBox);
        rememberRow.Children.Add(rememberLabel);

        devicePicker.Children.Add(header);
        devicePicker.Children.Add(optionsList);
        devicePicker.Children.Add(statusLabel);
        devicePicker.Children.Add(rememberRow);

        // Botões do rodapé
        var cancelButton = new Button { Text = "Cancelar" };
        cancelButton.SetBinding(Button.CommandProperty, nameof(PrinterPickerViewModel.CancelCommand));
        // Cancel shows only on the method step and Back only on the device step, so exactly one
        // exit button is visible when the steps are exclusive.
        cancelButton.SetBinding(VisualElement.IsVisibleProperty, nameof(PrinterPickerViewModel.IsMethodSelectionStep));

        var backButton = new Button { Text = "Voltar" };
        backButton.SetBinding(Button.CommandProperty, nameof(PrinterPickerViewModel.BackToMethodSelectionCommand));
        backButton.SetBinding(VisualElement.IsVisibleProperty, nameof(PrinterPickerViewModel.IsDevicePickerStep));

        var confirmButton = new Button { Text = "Confirmar" };
        confirmButton.SetBinding(Button.CommandProperty, nameof(PrinterPickerViewModel.ConfirmSelectionCommand));
        // Confirm visibility comes from its own flag rather than the step flags, so the view model
        // decides when a choice is ready.
        confirmButton.SetBinding(VisualElement.IsVisibleProperty, nameof(PrinterPickerViewModel.CanShowConfirmButton));

        var footer = new HorizontalStackLayout { Spacing = 8, HorizontalOptions = LayoutOptions.End };
        footer.Children.Add(cancelButton);
        footer.Children.Add(backButton);
        footer.Children.Add(confirmButton);

        var root = new VerticalStackLayout { Spacing = 16, Padding = new Thickness(16) };
        root.Children.Add(methodSelection);
        root.Children.Add(devicePicker);
        root.Children.Add(footer);

        // Both steps and the footer stay in the tree; switching steps only flips IsVisible,
        // keeping list and checkbox state between Back and return.
        Content = new Border { Content = root };
    }
}
