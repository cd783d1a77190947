// Stand-in for the Grial UI kit: EmailValidatorBehavior, tells whether an Entry holds an e-mail address.
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace UXDivers.Artina.Shared
{
    /// <summary>
    /// IsValid is true while the attached Entry's text is one e-mail address (local part, "@",
    /// a domain of dot-separated labels ending in a label of at least two letters), and is
    /// updated on every TextChanged.
    /// </summary>
    public class EmailValidatorBehavior : Behavior<Entry>
    {
        static readonly Regex EmailPattern = new Regex(
            @"^[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+(\.[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+)*" +
            @"@([A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?\.)+[A-Za-z]{2,}$");

        public bool IsValid { get; private set; }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
            IsValid = Check(bindable.Text);
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            IsValid = Check(e.NewTextValue);
        }

        static bool Check(string text)
        {
            return !string.IsNullOrEmpty(text) && EmailPattern.IsMatch(text);
        }
    }
}
