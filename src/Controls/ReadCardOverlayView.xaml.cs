/*
 * Shows a card-reading overlay whose content binds to a view model taken from the app's service
 * provider. The Mode bindable property pushes each change into that view model, and the view's
 * Loaded and Unloaded events call the view model's appearing and disappearing hooks.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using DranoRen.Models;
using DranoRen.ViewModels;
using System;

namespace DranoRen.Controls
{
    public partial class ReadCardOverlayView : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            nameof(Title),
            typeof(string),
            typeof(ReadCardOverlayView),
            "Warte auf Karte",
            BindingMode.OneWay);

        /// <summary>
        /// The callback runs only when the value actually changes, so a Mode left at its
        /// Transaction default never reaches the view model's setter.
        /// </summary>
        public static readonly BindableProperty ModeProperty = BindableProperty.Create(
            nameof(Mode),
            typeof(OverlayMode),
            typeof(ReadCardOverlayView),
            OverlayMode.Transaction,
            BindingMode.OneWay,
            propertyChanged: (bindable, _, newValue) =>
                ((ReadCardOverlayView)bindable)._viewModel.Mode = (OverlayMode)newValue);

        private readonly ReadCardOverlayViewModel _viewModel;

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public OverlayMode Mode
        {
            get => (OverlayMode)GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        public ReadCardOverlayView()
        {
            InitializeComponent();
            // Assigned here so the Mode callback and the lifecycle handlers find a view model;
            // GetRequiredService throws if none is registered.
            _viewModel = App.ServiceProvider.GetRequiredService<ReadCardOverlayViewModel>();
            BindingContext = _viewModel;
            Loaded += ReadCardOverlayView_Loaded;
            Unloaded += ReadCardOverlayView_Unloaded;
        }

        private void ReadCardOverlayView_Unloaded(object sender, EventArgs e)
        {
            _viewModel.OnDisappearing();
        }

        private void ReadCardOverlayView_Loaded(object sender, EventArgs e)
        {
            _viewModel.OnAppearing();
        }
    }
}
