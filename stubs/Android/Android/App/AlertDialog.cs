// Stand-in for android.app.AlertDialog and its Builder (Android.App): Show prints the dialog ("[dialog] title: message").

using System;
using Android.Content;

namespace Android.App
{
    public partial class AlertDialog : Java.Lang.Object
    {
        private AlertDialog(string title, string message)
        {
            Title = title;
            Message = message;
        }

        public string Title { get; }

        public string Message { get; }

        public bool IsShowing { get; private set; }

        public void Show()
        {
            IsShowing = true;
            // Android displays a dialog window here. This stub only marks the dialog as showing
            // and writes one console line.
            Console.WriteLine("[dialog] " + Title + ": " + Message);
        }

        public partial class Builder : Java.Lang.Object
        {
            private string title;
            private string message;

            public Builder(Context context)
            {
                Context = context;
            }

            public Context Context { get; }

            public Builder SetTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                this.message = message;
                return this;
            }

            public AlertDialog Create() => new AlertDialog(title, message);
        }
    }
}
