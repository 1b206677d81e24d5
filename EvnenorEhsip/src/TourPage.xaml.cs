/*
 * Shows a tour screen without a navigation bar, loading its items at construction and closing when
 * the exit layout is tapped.
 */
using System;
using Evnenor.Ehsip.Controls;
using Evnenor.MobileCore;
using Evnenor.MobileCore.Controls;
using Xamarin.Forms;

namespace Evnenor.Ehsip
{
    public partial class TourPage : TourPageBase
    {
        public TourPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            ViewModel.LoadTourItems();

            // Layouts raise no click event, so a tap recognizer forwards taps to the exit handler.
            var exitTourLayoutTapped = new TapGestureRecognizer();
            exitTourLayoutTapped.Tapped += ExitButton_Clicked;

            exitTourLayout.GestureRecognizers.Add(exitTourLayoutTapped);
        }

        private async void ExitButton_Clicked(object sender, EventArgs e)
        {
            // Assumes the tour was pushed modally; popping it leaves it in no stack.
            await Navigation.PopModalAsync();
        }
    }
}
