/*
 * Fetches the dashboard header countdown records for the current UI culture and exposes them
 * through HeaderCountdownRecords. LoadData picks a locale id, sets a loading status and stores the
 * API result, all inside the task given to RunSafe. Unlike the other loaders in these view models,
 * it neither checks IsBusy nor opens a ModelBusy scope.
 */
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Storage;
using Evnenor.MobileCore;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Evnenor.Ehsip.ViewModels
{
    public class LandingHeaderCountDownViewModel : BaseViewModel
    {
        #region Declarations
        string _title;
        List<HeaderCountDown> _header_countdown_records;

        #endregion

        #region Methods

        public async Task LoadData(short? itemId, int? fiscalYear)
        { 
            await RunSafe(new Task(() =>
            {
                // Fallback locale, kept when the current culture has no matching CultureKind
                // member.
                short localeId = (short)CultureKind.en_US;

                string Culture = CultureInfo.CurrentUICulture.Name;

                // A culture name such as "en-US" becomes "en_US" so it can match a CultureKind
                // member name. The match is case-sensitive, and when no member has that name
                // localeId keeps the en_US value.
                if (Enum.IsDefined(typeof(CultureKind), Culture.Replace("-", "_")))
                {
                    localeId = (short)(CultureKind)Enum.Parse(typeof(CultureKind), Culture.Replace("-", "_"));
                }

                Status = StringResources.Loading;
                // itemId and fiscalYear go to the API exactly as given, including null.
                HeaderCountdownRecords = MobileApiContext.Dashboard.GetHeaderCountDownsAsync(localeId, itemId, fiscalYear).Result;                      

            }));
        }

        #endregion

        #region Properties

        public string Title
        {
            get { return _title; }
            set { SetPropertyChanged(ref _title, value); }
        }

        public List<HeaderCountDown> HeaderCountdownRecords
        {
            get { return _header_countdown_records; }
            set { SetPropertyChanged(ref _header_countdown_records, value); }
        }

        #endregion

        #region Constructors


        #endregion
    }
}
