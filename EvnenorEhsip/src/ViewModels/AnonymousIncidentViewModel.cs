/*
 * Runs the anonymous incident report flow against AnonymousApi. RefreshCaptcha issues a captcha
 * and stores its UniqueId, and Authenticate checks the typed CaptchaText against it. LoadData
 * fetches lookup lists in the UI language, groups incident types for display and creates an empty
 * Incident. SubmitReport then fills that Incident from the form and hands it off. LoadData has to
 * run before SubmitReport, which reads IncidentTypes and Incident without null checks. Each API
 * call blocks on .Result inside a Task passed to RunSafe within a ModelBusy scope, and Status
 * carries the progress text.
 */
using Evnenor.MobileCore;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Evnenor.Ehsip.Models;
using Xamarin.Forms;

namespace Evnenor.Ehsip.ViewModels
{
    public class AnonymousIncidentViewModel : BaseViewModel
    {
        #region Private Fields

        /// <summary>
        /// Starts with one AddNewPromptAttachment entry; SubmitReport sends only ImageAttachment
        /// items, so this entry is never uploaded.
        /// </summary>
        private ObservableCollection<IAttachment> _attachments = new ObservableCollection<IAttachment>
        {
            new AddNewPromptAttachment()
        };

        private List<Site> _sites;

        private List<CityCountry> _cityCountry;

        private List<Location> _locations;

        private List<Department> _departments;

        private UserReportedIncident _incident;

        private List<SelectableEntity<IncidentType>> _incidentTypes;

        private string _prefixId;

        private string _captchaText;

        private string _uniqueId;

        private ImageSource _imageSource;

        private ObservableCollection<GroupedIncidentTypeModel> _incidentGrouped;

        #endregion Private Fields

        /// <summary>
        /// One display group of incident types with a LongName header; LoadData builds two of these
        /// into IncidentGrouped.
        /// </summary>
        public class GroupedIncidentTypeModel : ObservableCollection<SelectableEntity<IncidentType>>
        {
            public string LongName { get; set; }
        }

        #region Public Methods

        /// <summary>
        /// Sends the UniqueId from the last RefreshCaptcha together with the typed CaptchaText.
        /// result starts false and is set only by the API call inside the task. Unlike the other
        /// methods here, it has no IsBusy guard.
        /// </summary>
        public async Task<bool> Authenticate()
        {
            bool result = false;

            using (new ModelBusy(this))
            {
                await RunSafe(new Task(() =>
                {
                    Status = StringResources.IR_Verifying_Captcha;
                    result = AnonymousApi.Authenticate(UniqueId, CaptchaText).Result;
                }));
            }

            return result;
        }

        /// <summary>
        /// Skipped while busy. Fetches a new captcha, shows its image, and keeps its UniqueId so
        /// that the next Authenticate is checked against this captcha.
        /// </summary>
        public async Task RefreshCaptcha()
        {
            if (IsBusy)
                return;

            using (new ModelBusy(this))
            {
                await RunSafe(new Task(() =>
                {
                    Status = StringResources.Loading;

                    var captcha = AnonymousApi.IssueCaptcha().Result;
                    // The stream factory hands back captcha.ImageData itself, the same stream on
                    // every call.
                    this.ImageSource = ImageSource.FromStream(() => captcha.ImageData);
                    this.UniqueId = captcha.UniqueId;
                    // Clears the previous answer, which no longer matches the new image.
                    this.CaptchaText = string.Empty;
                }));
            }
        }

        public async Task LoadData()
        {
            if (IsBusy)
                return;

            using (new ModelBusy(this))
            {
                await RunSafe(new Task(() =>
                {
                    // Get language identifier
                    short languageId = (short)CultureKind.en_US;

                    // Maps the UI culture name to a CultureKind member by swapping '-' for '_',
                    // e.g. "en-GB" becomes "en_GB". If no member has exactly that name, the en_US
                    // default stays.
                    var language = CultureInfo.CurrentUICulture.Name;
                    if (Enum.IsDefined(typeof(CultureKind), language.Replace("-", "_")))
                    {
                        languageId = (short)(CultureKind)Enum.Parse(typeof(CultureKind), language.Replace("-", "_"));
                    }

                    Status = StringResources.Loading;

                    // Each setter raises change notification. The Sites, CityCountry, Locations
                    // and Departments getters also insert placeholder entries into these lists
                    // whenever they are read.
                    Sites = AnonymousApi.SitesGet(languageId).Result;
                    CityCountry = AnonymousApi.CityCountryGet(languageId).Result;
                    Locations = AnonymousApi.LocationsGet(languageId).Result;
                    Departments = AnonymousApi.DepartmentsGet(languageId).Result;
                    IncidentTypes = AnonymousApi.IncidentTypesGet(languageId).Result.ToSelectableList();

                    // Group incidents
                    IncidentGrouped = new ObservableCollection<GroupedIncidentTypeModel>();
                    // Both groups are built on every load, so IncidentGrouped gets two groups even
                    // when one of them is empty.
                    var goodCatchGroup = new GroupedIncidentTypeModel { LongName = StringResources.IR_Long_Name_Good_Catch };
                    var immediateActionGroup = new GroupedIncidentTypeModel { LongName = StringResources.IR_Long_Name_Immediate_Action };

                    foreach (var incidentType in IncidentTypes)
                    {
                        // Splits the types by IsGoodCatch. Each group item is a new
                        // SelectableEntity around the same Entity, so its IsSelected is separate
                        // from the matching item in IncidentTypes.
                        if (!incidentType.Entity.IsGoodCatch)
                        {
                            immediateActionGroup.Add(new SelectableEntity<IncidentType>
                            {
                                Entity = incidentType.Entity
                            });
                        }
                        else
                        {
                            goodCatchGroup.Add(new SelectableEntity<IncidentType>
                            {
                                Entity = incidentType.Entity
                            });
                        }
                    }

                    // The adds are posted to the main thread, where changes to the bound
                    // collection are raised. The post is asynchronous, so the groups can appear
                    // after LoadData returns. The good catch group comes first.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IncidentGrouped.Add(goodCatchGroup);
                        IncidentGrouped.Add(immediateActionGroup);
                    });

                    // A fresh Incident, ready for the form to fill, replaces any earlier one.
                    Incident = new UserReportedIncident();
                }));
            }
        }

        /// <summary>
        /// Precondition: LoadData has run and Incident.Site is set. The form data is copied into
        /// Incident on the calling thread before the busy scope; only the API call runs in the
        /// task. The date step keeps only the date part of IncidentDate and adds Time, e.g. a date
        /// at 09:15 with Time 14:30 gives that date at 14:30.
        /// </summary>
        public async Task<bool> SubmitReport()
        {
            bool result = false;

            if (IsBusy)
                return result;

            // Attach user selected incident types
            var incidents = IncidentTypes;
            // Rebuilt on each call, so a repeated submit does not add the same types twice.
            Incident.IncidentTypes = new List<IncidentType>();
            for (int i = 0; i < incidents.Count; i++)
            {
                if (incidents[i].IsSelected)
                {
                    Incident.IncidentTypes.Add(incidents[i].Entity);
                }
            }

            // Send attachment(s) as base64 string
            Incident.Attachments = Attachments
                .Where(x => x is ImageAttachment)
                .Select(x => ((ImageAttachment)x).Base64String)
                .ToList();

            // Append the incident date with the chosen time
            Incident.IncidentDate = Incident.IncidentDate.Date + Incident.Time;
            // Division is taken from the chosen site; a null Site throws here.
            Incident.Division = Incident.Site.Division;

            // Prepare the time offset in minutes
            var utcOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            // The minutes are negated: a local offset of UTC+02:00 gives 120 minutes, sent as
            // -120, and UTC-05:00 is sent as 300. The offset is taken for the current moment, not
            // for IncidentDate.
            Incident.TimeZoneOffset = -(int)utcOffset.TotalMinutes;

            using (new ModelBusy(this))
            {
                await RunSafe(new Task(() =>
                {
                    Status = StringResources.IR_Submitting_Report;
                    // The upload is not awaited, so result becomes true once the report is saved
                    // and handed off, not when the upload succeeds.
                    result = AnonymousApi.ReportAnonymousIncidentWithAttachmentsInBackground(Incident);
                }));
            }

            return result;
        }

        #endregion Public Methods

        #region Properties

        /// <summary>
        /// Each read inserts a placeholder with Id 0 at index 0, and a second placeholder with Id 1
        /// at index 1, unless items with those Ids already exist. A real site with Id 1 therefore
        /// suppresses the second placeholder. The list is changed in place, with no change
        /// notification.
        /// </summary>
        public List<Site> Sites
        {
            get
            {
                CreateDefault(_sites, StringResources.IR_Picker_Which_Site);
                // second call to create another default
                CreateDefault(_sites, StringResources.IR_Picker_Dont_Know_Site, 1);
                return _sites;
            }
            set { SetPropertyChanged(ref _sites, value); }
        }

        public List<CityCountry> CityCountry
        {
            get
            {
                CreateDefault(_cityCountry, StringResources.IR_Picker_What_City_Country);
                return _cityCountry;
            }
            set { SetPropertyChanged(ref _cityCountry, value); }
        }

        public List<Location> Locations
        {
            get
            {
                CreateDefault(_locations, StringResources.IR_Picker_Where_Occurred);
                return _locations;
            }
            set { SetPropertyChanged(ref _locations, value); }
        }

        public List<Department> Departments
        {
            get
            {
                CreateDefault(_departments, StringResources.IR_Picker_Which_Department);
                return _departments;
            }
            set { SetPropertyChanged(ref _departments, value); }
        }

        public List<SelectableEntity<IncidentType>> IncidentTypes
        {
            get { return _incidentTypes; }
            set { SetPropertyChanged(ref _incidentTypes, value); }
        }

        public UserReportedIncident Incident
        {
            get { return _incident; }
            set { SetPropertyChanged(ref _incident, value); }
        }

        /// <summary>
        /// Inserts a placeholder with Id and Name set at index id, but only when the list is
        /// non-null and holds no item with that Id, so repeated reads add nothing. Since the index
        /// equals id, id must not exceed the list's Count, or Insert throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void CreateDefault<T>(List<T> items, string defaultText, int id = 0)
                where T : NamedEntity, new()
        {
            if (items != null && items.FirstOrDefault(x => x.Id == id) == null)
            {
                items.Insert(id, new T
                {
                    Id = id,
                    Name = defaultText
                });
            }
        }

        public string PrefixId
        {
            get { return this._prefixId; }
            set { SetPropertyChanged(ref this._prefixId, value); }
        }

        public ImageSource ImageSource
        {
            get { return this._imageSource; }
            set { SetPropertyChanged(ref this._imageSource, value); }
        }

        public string UniqueId
        {
            get { return this._uniqueId; }
            set { SetPropertyChanged(ref this._uniqueId, value); }
        }

        public string CaptchaText
        {
            get { return this._captchaText; }
            set { SetPropertyChanged(ref this._captchaText, value); }
        }

        public ObservableCollection<IAttachment> Attachments
        {
            get { return _attachments; }
            set { SetPropertyChanged(ref _attachments, value); }
        }

        public ObservableCollection<GroupedIncidentTypeModel> IncidentGrouped
        {
            get
            {
                return this._incidentGrouped;
            }
            set
            {
                SetPropertyChanged(ref this._incidentGrouped, value);
            }
        }
        #endregion Properties

    }
}
