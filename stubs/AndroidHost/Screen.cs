// Stand-in for the phone's display and touch screen: reads what the current page shows (title,
// labels, buttons, entries, switches, list items, open overlays) as text lines and finds the
// element a touch on a given text lands on. Runs on the app's main thread.
using System.Collections;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;

namespace AndroidHost;

/// <summary>One line of the screen and what a touch on it reaches.</summary>
sealed record ScreenLine(string Text, VisualElement Element, IEnumerable<string> Texts, ItemsView? List = null, object? Item = null);

sealed class Screen
{
    // Template views of list items, kept per list so their state survives between two looks.
    static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> s_itemViews = new();

    public string Title { get; private set; } = "";
    public List<ScreenLine> Lines { get; } = new();
    public List<ScreenLine> Overlay { get; } = new();

    public static Screen Read(Page page)
    {
        var screen = new Screen { Title = page is Shell shell ? shell.CurrentPage?.Title ?? shell.Title ?? "" : page.Title ?? "" };
        var shown = page is Shell s ? s.CurrentPage : page;
        if (shown != null)
            screen.Walk(shown, screen.Lines);
        return screen;
    }

    /// <summary>Lines a touch can reach: an open overlay covers the page, so only its lines then.</summary>
    public IEnumerable<ScreenLine> Touchable => Overlay.Count > 0 ? Overlay : Lines;

    void Walk(Element element, List<ScreenLine> into)
    {
        if (element is VisualElement { IsVisible: false })
            return;
        // A view spanning its whole grid drawn over the rest is an overlay (dialogs, busy and read-card layers).
        if (into == Lines && element is ContentView overlay && IsOverlay(overlay))
        {
            var lines = new List<ScreenLine>();
            foreach (var child in ((IVisualTreeElement)overlay).GetVisualChildren().OfType<Element>())
                Walk(child, lines);
            Overlay.AddRange(lines);
            return;
        }

        switch (element)
        {
            case Label label when Text(label) is { Length: > 0 } text:
                Add(into, text, label);
                break;
            case Button button:
                Add(into, $"[{button.Text}]" + (IsEnabled(button) ? "" : " (inaktiv)"), button, button.Text);
                break;
            case Entry entry:
                var shown = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                Add(into, $"<{(string.IsNullOrEmpty(entry.Placeholder) ? "entry" : entry.Placeholder)}: {shown}>", entry, entry.Placeholder, entry.StyleId);
                break;
            case Switch toggle:
                Add(into, $"<switch: {(toggle.IsToggled ? "an" : "aus")}>", toggle, "switch");
                break;
            case CheckBox check:
                Add(into, $"<checkbox: {(check.IsChecked ? "an" : "aus")}>", check, "checkbox");
                break;
            case ActivityIndicator { IsRunning: true } busy:
                Add(into, "(lädt …)", busy);
                break;
            case ZXing.Net.Maui.Controls.CameraBarcodeReaderView camera:
                Add(into, "(Kamera" + (camera.IsDetecting ? ", sucht Codes)" : ")"), camera, "camera");
                break;
            case ItemsView list:
                WalkAttached((list as StructuredItemsView)?.Header, list, into);
                WalkItems(list, into);
                WalkAttached((list as StructuredItemsView)?.Footer, list, into);
                return;
        }

        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            Walk(child, into);
    }

    /// <summary>
    /// A list's header, footer and empty view are its children on a phone, so they share its
    /// binding context.
    /// </summary>
    void WalkAttached(object? part, ItemsView list, List<ScreenLine> into)
    {
        if (part is not View view)
            return;
        view.Parent ??= list;
        Walk(view, into);
    }

    /// <summary>
    /// A headless list has no item views; the device builds each item from the list's template as
    /// the list would, and shows it as one line.
    /// </summary>
    void WalkItems(ItemsView list, List<ScreenLine> into)
    {
        var items = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
        if (items.Count == 0)
        {
            if (list.EmptyView is string empty)
                Add(into, empty, list);
            else
                WalkAttached(list.EmptyView, list, into);
            return;
        }

        var views = s_itemViews.GetOrCreateValue(list);
        foreach (var stale in views.Keys.Except(items, ReferenceEqualityComparer.Instance).ToList())
            views.Remove(stale);
        foreach (var item in items)
        {
            if (!views.TryGetValue(item, out var view))
            {
                var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
                view = template?.CreateContent() as View ?? new Label { Text = item.ToString() };
                view.BindingContext = item;
                view.Parent = list;
                views[item] = view;
            }
            var parts = new List<ScreenLine>();
            Walk(view, parts);
            var selected = list is SelectableItemsView { SelectedItem: { } s } && ReferenceEquals(s, item);
            var texts = parts.Select(p => p.Text).ToList();
            into.Add(new ScreenLine((selected ? "» " : "• ") + string.Join(" | ", texts), view,
                parts.SelectMany(p => p.Texts).Concat(texts), list, item));
        }
    }

    static bool IsOverlay(ContentView view) =>
        view.Parent is Grid grid
        && grid.RowDefinitions.Count > 1
        && Grid.GetRow(view) == 0 && Grid.GetRowSpan(view) >= grid.RowDefinitions.Count
        && Grid.GetColumn(view) == 0 && Grid.GetColumnSpan(view) >= Math.Max(1, grid.ColumnDefinitions.Count);

    // Icon fonts draw private-use characters, which a text screen cannot; they are named by code.
    static string? Text(Label label) =>
        (label.FormattedText?.ToString() ?? label.Text) is { } text
            ? string.Concat(text.Select(c => c is >= '\uE000' and <= '\uF8FF' ? $"<icon {(int)c:x4}>" : c.ToString()))
            : null;

    static void Add(List<ScreenLine> into, string text, VisualElement element, params string?[] names) =>
        into.Add(new ScreenLine(text, element,
            new[] { text }.Concat(names.Where(n => !string.IsNullOrEmpty(n)).Select(n => n!))
                .Append(element is Label l ? Text(l) ?? "" : "")
                .Append(element.StyleId ?? "")
                .Where(t => t.Length > 0)));

    /// <summary>Enabled only if every parent is: a disabled keypad disables its keys.</summary>
    public static bool IsEnabled(VisualElement element)
    {
        for (Element? e = element; e != null; e = e.Parent)
            if (e is VisualElement { IsEnabled: false })
                return false;
        return true;
    }

    /// <summary>
    /// The line a touch on <paramref name="text"/> lands on: exact text first, then ignoring case,
    /// then a part of it; among equal matches something touchable wins over a caption beside it.
    /// </summary>
    public ScreenLine? Find(string text)
    {
        var lines = Touchable.ToList();
        var tiers = new Func<string, bool>[]
        {
            t => t == text,
            t => string.Equals(t, text, StringComparison.OrdinalIgnoreCase),
            t => t.Contains(text, StringComparison.OrdinalIgnoreCase),
        };
        foreach (var matches in tiers)
        {
            var found = lines.Where(l => l.Texts.Any(matches)).ToList();
            if (found.Count > 0)
                return found.FirstOrDefault(IsTouchable) ?? found[0];
        }
        return null;
    }

    static bool IsTouchable(ScreenLine line)
    {
        if (line.List != null || line.Element is Button or Entry or Switch or CheckBox)
            return true;
        for (Element? e = line.Element; e is View view && e is not ItemsView; e = e.Parent)
            if (view.GestureRecognizers.Count > 0 || view.Behaviors.Count > 0)
                return true;
        return false;
    }

    public override string ToString()
    {
        var text = new System.Text.StringBuilder();
        text.AppendLine($"== {Title} ==");
        foreach (var line in Lines)
            text.AppendLine(line.Text);
        if (Overlay.Count > 0)
        {
            text.AppendLine("-- Overlay --");
            foreach (var line in Overlay)
                text.AppendLine(line.Text);
        }
        return text.ToString();
    }
}
