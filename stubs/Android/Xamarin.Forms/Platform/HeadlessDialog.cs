// Stand-in for the Android dialogs behind Page.DisplayAlert / DisplayActionSheet / DisplayPromptAsync: kept open until the device answers them.
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>A dialog the app opened and nobody has answered yet.</summary>
    public sealed class HeadlessDialog
    {
        readonly AlertArguments _alert;
        readonly ActionSheetArguments _sheet;
        readonly PromptArguments _prompt;

        internal HeadlessDialog(AlertArguments alert)
        {
            _alert = alert;
            Kind = "Alert";
            Title = alert.Title;
            Message = alert.Message;
            Buttons = new[] { alert.Accept, alert.Cancel }.Where(b => b != null).ToArray();
        }

        internal HeadlessDialog(ActionSheetArguments sheet)
        {
            _sheet = sheet;
            Kind = "ActionSheet";
            Title = sheet.Title;
            var buttons = new List<string>();
            if (sheet.Destruction != null)
            {
                buttons.Add(sheet.Destruction);
            }

            buttons.AddRange((sheet.Buttons ?? Enumerable.Empty<string>()).Where(b => b != null));
            if (sheet.Cancel != null)
            {
                buttons.Add(sheet.Cancel);
            }

            Buttons = buttons.ToArray();
        }

        internal HeadlessDialog(PromptArguments prompt)
        {
            _prompt = prompt;
            Kind = "Prompt";
            Title = prompt.Title;
            Message = prompt.Message;
            Placeholder = prompt.Placeholder;
            Text = prompt.InitialValue ?? string.Empty;
            Buttons = new[] { prompt.Accept, prompt.Cancel }.Where(b => b != null).ToArray();
        }

        /// <summary>"Alert", "ActionSheet" or "Prompt".</summary>
        public string Kind { get; }

        public string Title { get; }

        public string Message { get; }

        public string Placeholder { get; }

        /// <summary>The buttons, in the order shown.</summary>
        public IReadOnlyList<string> Buttons { get; }

        /// <summary>The text typed into a prompt.</summary>
        public string Text { get; set; }

        public bool IsOpen => HeadlessPlatform.Dialogs.Contains(this);

        /// <summary>Presses the button with this text. Returns false when the dialog has no such button.</summary>
        public bool Choose(string button)
        {
            if (!Buttons.Contains(button))
            {
                return false;
            }

            HeadlessPlatform.CloseDialog(this);
            if (_alert != null)
            {
                _alert.SetResult(button == _alert.Accept);
            }
            else if (_sheet != null)
            {
                _sheet.SetResult(button);
            }
            else
            {
                _prompt.SetResult(button == _prompt.Accept ? Text : null);
            }

            return true;
        }

        /// <summary>Closes the dialog as the back key does: an alert answers its cancel button, a sheet or prompt gives null.</summary>
        public void Dismiss()
        {
            HeadlessPlatform.CloseDialog(this);
            if (_alert != null)
            {
                _alert.SetResult(false);
            }
            else if (_sheet != null)
            {
                _sheet.SetResult(_sheet.Cancel);
            }
            else
            {
                _prompt.SetResult(null);
            }
        }
    }
}
