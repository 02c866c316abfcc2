// Stand-in for Android.Views, Android.Widget and Android.Util of Mono.Android (View, ViewGroup,
// LinearLayout, TextView, ComplexUnitType). Only what drawing a receipt needs: a vertical stack
// of one-line texts, laid out top to bottom and drawn as text onto a canvas.
using Android.Content;
using Android.Graphics;
using Color = Android.Graphics.Color;
using Paint = Android.Graphics.Paint;

namespace Android.Views
{
    public class View(Context context) : Java.Lang.Object
    {
        public Context? Context { get; } = context;

        public ViewGroup.LayoutParams? LayoutParameters { get; set; }

        internal int Left { get; private set; }
        internal int Top { get; private set; }
        internal int PaddingLeft { get; private set; }
        internal int PaddingTop { get; private set; }

        // The background is paper white; the stand-in draws text only.
        public void SetBackgroundColor(Color color) { }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
        }

        // One-line texts stacked from the top need no measuring pass; Layout places them.
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) { }

        /// <summary>A size and its mode packed in one int, as Android passes them to Measure.</summary>
        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => size | (int)mode;
        }

        public void Layout(int l, int t, int r, int b)
        {
            Left = l;
            Top = t;
            OnLayout(l, t, r, b);
        }

        internal virtual void OnLayout(int l, int t, int r, int b) { }

        /// <summary>The height the view wants, for its parent's layout.</summary>
        internal virtual int ContentHeight => PaddingTop;

        public virtual void Draw(Canvas? canvas) { }
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1 << 30,
        AtMost = int.MinValue,
    }

    /// <summary>The activity's window.</summary>
    public sealed class Window : Java.Lang.Object
    {
        // The text screen has no status bar to paint.
        public void SetStatusBarColor(Color color) { }
    }

    public class ViewGroup(Context context) : View(context)
    {
        internal List<View> Children { get; } = new();

        public void AddView(View? child)
        {
            if (child != null)
                Children.Add(child);
        }

        public override void Draw(Canvas? canvas)
        {
            foreach (var child in Children)
                child.Draw(canvas);
        }

        // Views are as wide as the page and as high as their text here, whatever they ask for.
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { }
        }
    }
}

namespace Android.Widget
{
    using Android.Util;
    using Android.Views;

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    /// <summary>Stacks its children from the top (only the vertical orientation is drawn here).</summary>
    public class LinearLayout(Context context) : ViewGroup(context)
    {
        public Orientation Orientation { get; set; }

        internal override void OnLayout(int l, int t, int r, int b)
        {
            var y = t + PaddingTop;
            foreach (var child in Children)
            {
                var height = child.ContentHeight;
                child.Layout(l + PaddingLeft, y, r, y + height);
                y += height;
            }
        }

        public new class LayoutParams(int width, int height) : ViewGroup.LayoutParams(width, height);
    }

    /// <summary>One line of text; its height is the line height of its text size.</summary>
    public class TextView(Context context) : View(context)
    {
        float _textSize = 14;

        public string? Text { get; set; }

        public void SetTypeface(Typeface? tf, TypefaceStyle style) { }

        // The app sets pixel sizes only; pixels map to points one to one on the canvas.
        public void SetTextSize(ComplexUnitType unit, float size) => _textSize = size;

        public void SetTextColor(Color color) { }

        internal override int ContentHeight => PaddingTop + (int)Math.Ceiling(_textSize * 1.2);

        public override void Draw(Canvas? canvas) =>
            canvas?.DrawText(Text ?? "", Left + PaddingLeft, Top + PaddingTop + _textSize, new Paint { TextSize = _textSize });
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
    }
}
