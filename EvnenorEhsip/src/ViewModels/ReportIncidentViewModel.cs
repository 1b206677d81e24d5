/*
 * Backs an incident-report form. LoadData fills the picker lists, the incident types and a new
 * incident prefilled from the stored User. SubmitReport copies the user's choices into that
 * incident and hands it to the app's background submission. Both methods return at once while
 * IsBusy is set and run their work inside RunSafe under a ModelBusy scope. The picker list getters
 * insert prompt entries when read, and type selection is read from IncidentTypes, not from the
 * grouped copies in IncidentGrouped.
 */
using System;
using System.Globalization;
using Evnenor.MobileCore;
using Evnenor.Ehsip.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.ObjectModel;
using Evnenor.Ehsip.Storage;
using Xamarin.Forms;

namespace Evnenor.Ehsip.ViewModels
{
    public class ReportIncidentViewModel : BaseViewModel
    {
        List<Site> _sites;
        List<CityCountry> _cityCountry;
        List<Location> _locations;
        List<Department> _departments;
        UserReportedIncident _incident;
        List<SelectableEntity<IncidentType>> _incidentTypes;
        string _prefixId;
        /// <summary>
        /// Starts with one AddNewPromptAttachment entry; SubmitReport sends only ImageAttachment
        /// items, so that entry is never submitted.
        /// </summary>
        ObservableCollection<IAttachment> _attachments = new ObservableCollection<IAttachment>
        {
            new AddNewPromptAttachment()
        };
        ObservableCollection<GroupedIncidentTypeModel> _incidentGrouped;
        
        public async Task LoadData()
        {
            if (IsBusy)
            {
                return;
            }

            using (new ModelBusy(this))
            {
                await RunSafe(new Task(
                    () =>
                {
                    // Turns the UI culture name into a CultureKind value, so en-US becomes en_US.
                    // A culture whose underscored name is not a CultureKind member leaves lang at
                    // en_US.
                    Int16 lang = (Int16)CultureKind.en_US;
                    string cultureName = CultureInfo.CurrentUICulture.Name.Replace("-", "_");
                    if (Enum.IsDefined(typeof(CultureKind), cultureName))
                    {
                        lang = (Int16)(CultureKind)Enum.Parse(typeof(CultureKind), cultureName);
                    }
                    Status = StringResources.Loading;

                    // fetch latest data
                    Sites = MobileApiContext.GetActiveSitesAsync(lang).Result;
                    CityCountry = MobileApiContext.GetCityCountriesAsync(lang).Result;
                    Locations = MobileApiContext.GetLocationsAsync(lang).Result;
                    Departments = MobileApiContext.GetDepartmentsAsync(lang).Result;
                    IncidentTypes = MobileApiContext.Incident.GetTypesAsync(lang).Result.ToSelectableList();

                    IncidentGrouped = new ObservableCollection<GroupedIncidentTypeModel>();

                    var goodCatchGroup = new GroupedIncidentTypeModel { LongName = StringResources.IR_Long_Name_Good_Catch };
                    var immediateActionGroup = new GroupedIncidentTypeModel { LongName = StringResources.IR_Long_Name_Immediate_Action };

                    // Each type goes into one of two groups by IsGoodCatch. The groups hold new
                    // SelectableEntity wrappers, so selecting an item in IncidentGrouped does not
                    // change IsSelected in IncidentTypes, which is what SubmitReport reads.
                    foreach (var i in IncidentTypes)
                    {
                        if (!i.Entity.IsGoodCatch)
                            immediateActionGroup.Add(new SelectableEntity<IncidentType> { Entity = i.Entity });
                        else
                            goodCatchGroup.Add(new SelectableEntity<IncidentType> { Entity = i.Entity });
                    }

                    // The groups are added to the bound collection on the main thread, so they can
                    // appear after the task body has moved on.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IncidentGrouped.Add(goodCatchGroup);
                        IncidentGrouped.Add(immediateActionGroup);
                    });

                    Incident = new UserReportedIncident();

                    // Pre-populate user and username
                    if (EntityManager.GetEntity<User>() != null)
                    {
                        Incident.ReporterName = EntityManager.GetEntity<User>().FullName;
                        Incident.ReporterEmail = EntityManager.GetEntity<User>().EmailAddress;
                        Incident.ReporterPhone = EntityManager.GetEntity<User>().WorkPhoneNumber.ToString();
                        Incident.Site = EntityManager.GetEntity<User>().DefaultSite;
                    }
                }));
            }
        }

        /// <summary>
        /// Returns false without doing anything while busy. Otherwise it returns the value
        /// SubmitIncidentInBackground gave, which is assigned inside the task body.
        /// </summary>
        public async Task<bool> SubmitReport()
        {
            bool result = false;

            if (IsBusy)
            {
                return result;
            }          

            // Add type
            var types = IncidentTypes;
            Incident.IncidentTypes = new List<IncidentType>();
            // Selected types are added in IncidentTypes order, and if none is selected the list
            // stays empty.
            for (int i = 0; i < types.Count; i++)
            {
                if (types[i].IsSelected)
                {
                    Incident.IncidentTypes.Add(types[i].Entity);
                }
            }            

            // Add images
            Incident.Attachments = Attachments.Where(x => x is ImageAttachment)
                                        .Select(x => ((ImageAttachment)x).Base64String)
                                        .ToList();

            // Keeps the date part and replaces its time of day with Time, so an IncidentDate at
            // 09:00 with a Time of 14:30 becomes the same day at 14:30.
            Incident.IncidentDate = Incident.IncidentDate.Date + Incident.Time;

            using (new ModelBusy(this))
            {
                await RunSafe(new Task(() =>
                {
                    Status = StringResources.Loading;

                    result = App.Current.SubmitIncidentInBackground(Incident);
                }));
            }

            return result;
        }        

        public List<Site> Sites
        {
            // Each read ensures a which-site entry with Id 0 at index 0 and a don't-know entry
            // with Id 1 at index 1, and repeated reads add nothing more. If a real site already
            // has Id 1, no don't-know entry is added.
            get { CreateDefault(_sites, StringResources.IR_Picker_Which_Site, 0);
                CreateDefault(_sites, StringResources.IR_Picker_Dont_Know_Site, 1);
                return _sites; }
            set => SetPropertyChanged(ref _sites, value);
        }        
        public List<CityCountry> CityCountry
        {
            get { CreateDefault(_cityCountry, StringResources.IR_Picker_What_City_Country);
                return _cityCountry; }
            set => SetPropertyChanged(ref _cityCountry, value);
        }
        public List<Location> Locations
        {
            get { CreateDefault(_locations, StringResources.IR_Picker_Where_Occurred);
                return _locations; }
            set => SetPropertyChanged(ref _locations, value);
        }
        public List<Department> Departments
        {
            get { CreateDefault(_departments, StringResources.IR_Picker_Which_Department);
                return _departments; }
            set => SetPropertyChanged(ref _departments, value);
        }
        public List<SelectableEntity<IncidentType>> IncidentTypes
        {
            get => _incidentTypes;
            set => SetPropertyChanged(ref _incidentTypes, value);
        }
        public UserReportedIncident Incident
        {
            get => _incident;
            set => SetPropertyChanged(ref _incident, value);
        }
        /// <summary>
        /// Does nothing for a null list. It inserts only when no item has an Id equal to id, and it
        /// inserts at index id. Insert throws ArgumentOutOfRangeException when id exceeds the
        /// count, so id 1 needs at least one item already present; the Sites getter ensures this by
        /// creating Id 0 first.
        /// </summary>
        public void CreateDefault<T>(List<T> items, string defaultText, int id = 0) where T : NamedEntity, new()
        {
            if (items == null)
                return;
            var item = items.FirstOrDefault(x => x.Id == id);

            if (item == null)
                items.Insert(id, new T { Id = id, Name = defaultText });
            
        }
        public string PrefixId
        {
            get => _prefixId;
            set => SetPropertyChanged(ref _prefixId, value);
        }
        public ObservableCollection<IAttachment> Attachments
        {
            get => _attachments;
            set => SetPropertyChanged(ref _attachments, value);
        }
        public ObservableCollection<GroupedIncidentTypeModel> IncidentGrouped
        {
            get => _incidentGrouped;
            set => SetPropertyChanged(ref _incidentGrouped, value);
        }

        /// <summary>
        /// A collection of incident types with a LongName heading for its group.
        /// </summary>
        public class GroupedIncidentTypeModel : ObservableCollection<SelectableEntity<IncidentType>>
        {
            public string LongName { get; set; }
        }

        
    }
}
