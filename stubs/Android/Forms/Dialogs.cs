// Stand-in for the dialogs the Android platform shows for Page.DisplayAlert, DisplayActionSheet and DisplayPromptAsync
// (it listens for the "Xamarin.SendAlert", "Xamarin.ShowActionSheet" and "Xamarin.SendPrompt" messages): each becomes
// a pending dialog on the screen until a button is chosen (Answer) or Back dismisses it; then the page's task completes.
// A page not shown (popped, say) is not in the activity's context: its dialog is dropped and its task never completes.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public enum DialogKind
    {
        Alert,
        ActionSheet,
        Prompt
    }

    public sealed class PendingDialog
    {
        private readonly DialogQueue owner;
        private readonly Action<string> complete;
        private readonly Action dismiss;

        internal PendingDialog(DialogQueue owner, DialogKind kind, Page page, string title, string message,
            IReadOnlyList<string> buttons, Action<string> complete, Action dismiss)
        {
            this.owner = owner;
            Kind = kind;
            Page = page;
            Title = title;
            Message = message;
            Buttons = buttons;
            this.complete = complete;
            this.dismiss = dismiss;
        }

        public DialogKind Kind { get; }

        /// <summary>The page that asked.</summary>
        public Page Page { get; }

        public string Title { get; }

        public string Message { get; }

        /// <summary>The buttons in the order shown.</summary>
        public IReadOnlyList<string> Buttons { get; }

        /// <summary>A prompt's text field (starts with its initial value).</summary>
        public string Input { get; set; }

        /// <summary>Chooses the button with this text (case-insensitive), else the button at this 0-based index. False when none.</summary>
        public bool Answer(string button)
        {
            string chosen = Buttons.FirstOrDefault(b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase));
            if (chosen == null && int.TryParse(button, out int index) && index >= 0 && index < Buttons.Count)
                chosen = Buttons[index];
            if (chosen == null || !owner.Remove(this))
                return false;
            complete(chosen);
            return true;
        }

        /// <summary>Back (or a tap outside): the dialog goes as cancelled.</summary>
        public void Dismiss()
        {
            if (owner.Remove(this))
                dismiss();
        }

        public override string ToString() =>
            Kind + (string.IsNullOrEmpty(Title) ? string.Empty : " \"" + Title + "\"")
            + (string.IsNullOrEmpty(Message) ? string.Empty : ": " + Message.Trim())
            + " [" + string.Join(" | ", Buttons) + "]";
    }

    public sealed class DialogQueue : IReadOnlyList<PendingDialog>, IDisposable
    {
        private readonly List<PendingDialog> dialogs = new List<PendingDialog>();
        private readonly Func<Page, bool> shows;

        internal DialogQueue(Func<Page, bool> shows)
        {
            this.shows = shows;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlert);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, OnActionSheet);
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, OnPrompt);
        }

        /// <summary>Raised (on the main loop) when a dialog is shown.</summary>
        public event EventHandler<PendingDialog> Shown;

        public int Count => dialogs.Count;

        public PendingDialog this[int index] => dialogs[index];

        /// <summary>The dialog on top (the newest), or null.</summary>
        public PendingDialog Peek() => dialogs.Count == 0 ? null : dialogs[dialogs.Count - 1];

        public IEnumerator<PendingDialog> GetEnumerator() => dialogs.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
        }

        internal bool Remove(PendingDialog dialog) => dialogs.Remove(dialog);

        private void Add(PendingDialog dialog)
        {
            if (!shows(dialog.Page))
                return;
            dialogs.Add(dialog);
            Shown?.Invoke(this, dialog);
        }

        private void OnAlert(Page sender, AlertArguments arguments)
        {
            var buttons = new List<string>();
            if (arguments.Accept != null)
                buttons.Add(arguments.Accept);
            if (arguments.Cancel != null)
                buttons.Add(arguments.Cancel);
            Add(new PendingDialog(this, DialogKind.Alert, sender, arguments.Title, arguments.Message, buttons,
                chosen => arguments.SetResult(arguments.Accept != null && chosen == arguments.Accept),
                () => arguments.SetResult(false)));
        }

        private void OnActionSheet(Page sender, ActionSheetArguments arguments)
        {
            var buttons = new List<string>();
            if (arguments.Buttons != null)
                buttons.AddRange(arguments.Buttons.Where(b => b != null));
            if (arguments.Destruction != null)
                buttons.Add(arguments.Destruction);
            if (arguments.Cancel != null)
                buttons.Add(arguments.Cancel);
            Add(new PendingDialog(this, DialogKind.ActionSheet, sender, arguments.Title, null, buttons,
                chosen => arguments.SetResult(chosen),
                () => arguments.SetResult(arguments.Cancel)));
        }

        private void OnPrompt(Page sender, PromptArguments arguments)
        {
            var buttons = new List<string> { arguments.Accept ?? "OK", arguments.Cancel ?? "Cancel" };
            PendingDialog dialog = null;
            dialog = new PendingDialog(this, DialogKind.Prompt, sender, arguments.Title, arguments.Message, buttons,
                chosen => arguments.SetResult(chosen == buttons[0] ? dialog.Input ?? string.Empty : null),
                () => arguments.SetResult(null))
            {
                Input = arguments.InitialValue
            };
            Add(dialog);
        }
    }
}
