/*
 * Holds an incident report as a user enters it: reporter contact details, the selected incident
 * types, when and where it happened, department, witnesses, a time-zone offset and a list of
 * attachment strings. Each setter passes the value and backing field by ref to SetPropertyChanged
 * from BaseNotifyPropertyChanged. The constructor gives a new instance an empty incident-type list
 * and stamps it with the current time. IncidentDate and Time are kept as separate values, and no
 * member here combines them.
 */
using System;
using System.Collections.Generic;

using Evnenor.MobileCore;

namespace Evnenor.Ehsip.Models
{
    public class UserReportedIncident : BaseNotifyPropertyChanged
    {
        private int _id;
        private int _incidentId;
        /// <summary>
        /// An int that this class only stores. A new instance holds 0.
        /// </summary>
        private int _timeZoneOffset;
        private string _description;
        private string _reporterName;
        private string _reporterEmail;
        private string _reporterPhone;
        private string _workcell;        
        private string _locationDetails;
        private string _witnesses;
        private Site _site;
        private CityCountry _city;
        private Division _division;
        private Location _location;        
        private Department _department;
        private string _departmentOther;
        private DateTime _incidentDate;
        private TimeSpan _time;
        private List<IncidentType> _incidentTypes;
        /// <summary>
        /// Starts null while _incidentTypes starts empty, so on a fresh instance only IncidentTypes
        /// can be iterated without a null check.
        /// </summary>
        private List<string> _attachments;

        public UserReportedIncident()
        {
            // Assigned to the field, not the property, so this default does not pass through
            // SetPropertyChanged. The two time values below do go through their setters.
            _incidentTypes = new List<IncidentType>();
            // Rebuilt from its parts, which drops everything below a second. A clock at
            // 08:02:11.500 gives 08:02:11, with DateTimeKind.Unspecified.
            this.IncidentDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            // Read from a separate clock call, so Time keeps the sub-second part that IncidentDate
            // drops.
            this.Time = DateTime.Now.TimeOfDay;            
        }

        public int Id
        {
            get { return _id; }
            set { SetPropertyChanged(ref _id, value); }
        }

        public int IncidentId
        {
            get { return _incidentId; }
            set { SetPropertyChanged(ref _incidentId, value); }
        }

        public string Description
        {
            get { return _description; }
            set { SetPropertyChanged(ref _description, value); }
        }

        public string ReporterName
        {
            get { return _reporterName; }
            set { SetPropertyChanged(ref _reporterName, value); }
        }

        public string ReporterEmail
        {
            get { return _reporterEmail; }
            set { SetPropertyChanged(ref _reporterEmail, value); }
        }

        public string ReporterPhone
        {
            get { return _reporterPhone; }
            set { SetPropertyChanged(ref _reporterPhone, value); }
        }

        public List<IncidentType> IncidentTypes
        {
            get { return _incidentTypes; }
            set { SetPropertyChanged(ref _incidentTypes, value); }
        }

        public DateTime IncidentDate
        {
            get { return _incidentDate; }
            set { SetPropertyChanged(ref _incidentDate, value); }
        }

        public TimeSpan Time
        {
            get { return _time; }
            set { SetPropertyChanged(ref _time, value); }
        }

        public Site Site
        {
            get { return _site; }
            set { SetPropertyChanged(ref _site, value); }
        }

        public CityCountry City
        {
            get { return _city; }
            set { SetPropertyChanged(ref _city, value); }
        }

        public Division Division
        {
            get { return _division; }
            set { SetPropertyChanged(ref _division, value); }
        }

        public Location Location
        {
            get { return _location; }
            set { SetPropertyChanged(ref _location, value); }
        }

        public string LocationDetails
        {
            get { return _locationDetails; }
            set { SetPropertyChanged(ref _locationDetails, value); }
        }

        public Department Department
        {
            get { return _department; }
            set { SetPropertyChanged(ref _department, value); }
        }

        public string DepartmentOther
        {
            get { return _departmentOther; }
            set { SetPropertyChanged(ref _departmentOther, value); }
        }

        public string Workcell
        {
            get { return _workcell; }
            set { SetPropertyChanged(ref _workcell, value); }
        }

        public string Witnesses
        {
            get { return _witnesses; }
            set { SetPropertyChanged(ref _witnesses, value); }
        }

        public int TimeZoneOffset
        {
            get { return _timeZoneOffset; }
            set { SetPropertyChanged(ref _timeZoneOffset, value); }
        }

        public List<string> Attachments
        {
            get { return _attachments; }
            set { SetPropertyChanged(ref _attachments, value); }
        }
    }
}
