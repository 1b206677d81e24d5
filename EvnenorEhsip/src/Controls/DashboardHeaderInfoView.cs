/*
 * A white, gray-bordered card with a close button on top, a bold title and, below it, a gray body
 * text in a scroll view, so a long body scrolls while the title stays put. The card never removes
 * itself: pressing close only calls the given callback with true, and the caller decides how to
 * hide it.
 */
using System;
using Evnenor.MobileCore.Utility;
using Xamarin.Forms;

namespace Evnenor.Ehsip.Controls
{
    /// <summary>
    /// A pop-up card explaining a dashboard header; its close button calls the callback.
    /// </summary>
    public class DashboardHeaderInfoView : ContentView
    {
        public DashboardHeaderInfoView(string title, string content, Action<bool> callback)
        {
            // The style is looked up in the application's resources by key, so Application.Current
            // must be set and must hold CloseIconStyle before a card is built.
            var closeButton = new Button { StyleId = "closeInfoButton", Style = (Style)Application.Current.Resources["CloseIconStyle"] };
            closeButton.Clicked += (s, e) => callback(true);

            Content = new Frame
            {
                BackgroundColor = Color.White,
                BorderColor = Color.Gray,
                Content = new StackLayout
                {
                    Children =
                    {
                        closeButton,
                        new Label { Text = title, FontSize = FontTools.FontSizeMedium, FontAttributes = FontAttributes.Bold, TextColor = Color.Black },
                        new ScrollView { Content = new Label { Text = content, FontSize = FontTools.FontSizeSmall, TextColor = Color.Gray } }
                    }
                }
            };
        }
    }
}
