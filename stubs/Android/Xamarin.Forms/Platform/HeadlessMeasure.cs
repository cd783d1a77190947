// Stand-in for the native measuring of Android views (Xamarin.Forms renderers' GetDesiredSize): a rough size from the text and font size, so layout has something to work with.
using System;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    static class HeadlessMeasure
    {
        public static SizeRequest Measure(VisualElement view, double widthConstraint, double heightConstraint)
        {
            switch (view)
            {
                case Label label:
                    return Text(label.Text ?? FormattedText(label.FormattedText), label.FontSize, widthConstraint, 0, 0);
                case Button button:
                    return Text(button.Text, button.FontSize, widthConstraint, 32, 16);
                case Entry entry:
                    return Box(Text(Nonempty(entry.Text, entry.Placeholder), entry.FontSize, widthConstraint, 8, 24), 48);
                case Editor editor:
                    return Box(Text(Nonempty(editor.Text, editor.Placeholder), editor.FontSize, widthConstraint, 8, 24), 48);
                case Picker picker:
                    return Box(Text(Nonempty(picker.SelectedItem?.ToString(), picker.Title), picker.FontSize, widthConstraint, 8, 24), 48);
                case DatePicker datePicker:
                    // Measures a fixed placeholder rather than the date shown, which is what the
                    // native text box would measure.
                    return Text("0000-00-00", datePicker.FontSize, widthConstraint, 8, 24);
                case TimePicker timePicker:
                    return Text("00:00", timePicker.FontSize, widthConstraint, 8, 24);
                case Switch _:
                    return new SizeRequest(new Size(52, 32));
                case CheckBox _:
                    return new SizeRequest(new Size(32, 32));
                case ActivityIndicator _:
                    return new SizeRequest(new Size(40, 40));
                case Slider _:
                case ProgressBar _:
                    return new SizeRequest(new Size(Math.Min(200, Finite(widthConstraint, 200)), 32));
                default:
                    // Other views measure 0x0 here. On Android, their renderers measure the native
                    // view.
                    return new SizeRequest(new Size(0, 0));
            }
        }

        static string Nonempty(string text, string fallback) => string.IsNullOrEmpty(text) ? (fallback ?? string.Empty) : text;

        static string FormattedText(FormattedString formatted)
        {
            if (formatted == null)
            {
                return string.Empty;
            }

            var text = string.Empty;
            foreach (var span in formatted.Spans)
            {
                text += span.Text;
            }

            return text;
        }

        static SizeRequest Text(string text, double fontSize, double widthConstraint, double padX, double padY)
        {
            text = text ?? string.Empty;
            if (fontSize <= 0)
            {
                fontSize = 14;
            }

            // Widths use a flat 0.55 em per character and lines are 1.25 em high, not real font
            // metrics: ten characters at size 14 make a Label 77 by 18.
            double charWidth = fontSize * 0.55;
            double lineHeight = fontSize * 1.25;
            double available = Finite(widthConstraint, double.PositiveInfinity) - padX;
            int lines = 0;
            double widest = 0;
            foreach (var line in text.Split('\n'))
            {
                double width = line.Length * charWidth;
                int wrapped = available > charWidth && width > available ? (int)Math.Ceiling(width / available) : 1;
                lines += wrapped;
                widest = Math.Max(widest, wrapped > 1 ? available : width);
            }

            var size = new Size(Math.Ceiling(widest + padX), Math.Ceiling(lines * lineHeight + padY));
            return new SizeRequest(size, new Size(Math.Min(size.Width, 40), size.Height));
        }

        static SizeRequest Box(SizeRequest request, double minHeight)
        {
            var size = new Size(request.Request.Width, Math.Max(minHeight, request.Request.Height));
            return new SizeRequest(size, new Size(request.Minimum.Width, size.Height));
        }

        static double Finite(double value, double fallback) => double.IsInfinity(value) || double.IsNaN(value) ? fallback : value;
    }
}
