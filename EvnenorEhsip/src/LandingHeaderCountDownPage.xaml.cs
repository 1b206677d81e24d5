/*
 * Displays a header metric in a modal page whose grid gets one column per MaxColumns. The metric
 * constructor stores the metric's id and fiscal year, sets the view model title, then starts a
 * view model load with those two values; the close button pops the modal page.
 */
using System;
using Evnenor.Ehsip.ViewModels;
using Evnenor.Ehsip.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evnenor.MobileCore.Utility;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Evnenor.Ehsip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingHeaderCountDownPage : LandingHeaderCountDownPageBase
    {
        /// <summary>
        /// These stay -1 unless the metric constructor sets them, and that constructor is the only
        /// caller of LoadData.
        /// </summary>
        short? itemId = -1;
        int? fiscalYear = -1;

        public LandingHeaderCountDownPage()
        {
            InitializeComponent();

            this.closePreviewButton.Clicked += ClosePreviewButton_Click;

            // Columns are added before any content is placed, so a MaxColumns of 4 yields four
            // equal star-width columns.
            for (int i = 0; i < this.headerCountDownGrid.MaxColumns; i++)
            {
                this.headerCountDownGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }
        }

        public LandingHeaderCountDownPage(HeaderMetric headerMetric)
            : this()
        {
            this.itemId = headerMetric.Id;
            this.fiscalYear = headerMetric.FiscalYear;
            this.ViewModel.Title = headerMetric.Name;

            // This runs after this() has built the controls and the fields have been set, and the
            // constructor returns without waiting for the load to finish.
            LoadData();
        }

        private async void ClosePreviewButton_Click(object sender, EventArgs e)
        {
            // Disabled during the pop so that a second tap cannot start another pop.
            this.closePreviewButton.IsEnabled = false;

            await this.Navigation.PopModalAsync();

            this.closePreviewButton.IsEnabled = true;
        }

        private async void LoadData()
        {
            await this.ViewModel.LoadData(this.itemId, this.fiscalYear);
        }
    }
}
