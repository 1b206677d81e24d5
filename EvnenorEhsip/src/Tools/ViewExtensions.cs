/*
 * Attaches a new tap gesture recognizer to a view and subscribes the handler to it; each call adds
 * another recognizer.
 */
using System;
using Xamarin.Forms;

namespace Evnenor.Ehsip.Tools
{
    public static class ViewExtensions
    {
		public static void AssignTapGesture(this View view, EventHandler handler)
		{
			var tapGestureRecognizer = new TapGestureRecognizer();

			view.GestureRecognizers.Add(tapGestureRecognizer);

			tapGestureRecognizer.Tapped += handler;
		}
    }
}
