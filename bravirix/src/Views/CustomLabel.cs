/*
 * Label that turns UrlText into FormattedText. On every change, SetUrlText splits the text around
 * matches of a link pattern into plain spans and underlined spans, and tapping one opens its
 * address through Xamarin.Essentials' Browser. A new UrlText replaces whatever FormattedText held
 * before.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// A label whose UrlText is shown with every web address as a tappable link.
    /// </summary>
    public class CustomLabel : Label
    {
        private static readonly Regex UrlRegex = new Regex(@"(https?://|www\.)[^\s]+", RegexOptions.IgnoreCase);

        public static readonly BindableProperty UrlTextProperty = BindableProperty.Create(
            nameof(UrlText), typeof(string), typeof(CustomLabel), null, propertyChanged: (bindable, oldValue, newValue) => ((CustomLabel)bindable).SetUrlText((string)newValue));

        public string UrlText
        {
            get => (string)GetValue(UrlTextProperty);
            set => SetValue(UrlTextProperty, value);
        }

        private void SetUrlText(string text)
        {
            var formatted = new FormattedString();
            int start = 0;
            // Null text gives no matches and leaves an empty FormattedString.
            foreach (Match match in UrlRegex.Matches(text ?? ""))
            {
                if (match.Index > start)
                {
                    formatted.Spans.Add(new Span { Text = text.Substring(start, match.Index - start) });
                }
                var link = match.Value.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? "http://" + match.Value : match.Value;
                var span = new Span { Text = match.Value, TextDecorations = TextDecorations.Underline };
                span.SetDynamicResource(Span.TextColorProperty, "SixthColor");
                span.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () => await Browser.OpenAsync(link)) });
                formatted.Spans.Add(span);
                start = match.Index + match.Length;
            }
            if (start < (text ?? "").Length)
            {
                formatted.Spans.Add(new Span { Text = text.Substring(start) });
            }
            FormattedText = formatted;
        }
    }
}
