/*
 * Models an incident as a mutable record: the date and time, site, department and location fields,
 * creator and updater stamps, and the incident and investigation leaders. Each setter passes the
 * value and backing field by ref to SetPropertyChanged from BaseNotifyPropertyChanged.
 * CommunicationDate combines Date and Time on each read, the same way Communication does. The
 * class carries the Obsolete attribute.
 */
using System;

using Evnenor.MobileCore;

namespace Evnenor.Ehsip.Models
{
    /// <summary>
    /// The attribute is given no error flag, so code that uses the class still compiles and only
    /// gets a compiler warning.
    /// </summary>
    [Obsolete("Seems like nobody is using this class")]
    public class Incident : BaseNotifyPropertyChanged
    {
        private int? _id;

        private DateTime _createdOn;
        private DateTime _updatedOn;

        private User _createdBy;
        private User _updatedBy;

        private DateTime _date;
        private TimeSpan _time;
        private Site _site;
        private Department _department;
        private string _workcell;
        private string _location;
        private string _exactLocation;

        private User _incidentLeader;
        private User _investigationLeader;

        /// <summary>
        /// Only Date is set, to today at midnight. Time stays TimeSpan.Zero, so CommunicationDate
        /// starts at midnight today, whereas Communication stamps the current time of day.
        /// </summary>
        public Incident()
        {
            Date = DateTime.Today;
        }

        public int? Id
        {
            get { return _id; }
            set { SetPropertyChanged(ref _id, value); }
        }

        public DateTime CreatedOn
        {
            get { return _createdOn; }
            set { SetPropertyChanged(ref _createdOn, value); }
        }

        public DateTime UpdatedOn
        {
            get { return _updatedOn; }
            set {SetPropertyChanged(ref _updatedOn, value); }
        }

        public User CreatedBy
        {
            get { return _createdBy; }
            set { SetPropertyChanged(ref _createdBy, value); }
        }

        public User UpdatedBy
        {
            get { return _updatedBy; }
            set { SetPropertyChanged(ref _updatedBy, value); }
        }

        public DateTime Date
        {
            get { return _date; }
            set { SetPropertyChanged(ref _date, value); }
        }

        public TimeSpan Time
        {
            get { return _time; }
            set { SetPropertyChanged(ref _time, value); }
        }

        /// <summary>
        /// Takes the day part of Date and adds Time. A Time of 24 hours or more carries the result
        /// into a later day. Unlike Communication, no formatted display string is provided here.
        /// </summary>
        public DateTime CommunicationDate
        {
            get { return Date.Date + Time; }
        }

        public Site Site
        {
            get { return _site; }
            set { SetPropertyChanged(ref _site, value); }
        }

        public Department Department
        {
            get { return _department; }
            set { SetPropertyChanged(ref _department, value); }
        }

        public string Workcell
        {
            get { return _workcell; }
            set { SetPropertyChanged(ref _workcell, value); }
        }

        public string Location
        {
            get { return _location; }
            set { SetPropertyChanged(ref _location, value); }
        }

        public string ExactLocation
        {
            get { return _exactLocation; }
            set { SetPropertyChanged(ref _exactLocation, value); }
        }

        public User IncidentLeader
        {
            get { return _incidentLeader; }
            set { SetPropertyChanged(ref _incidentLeader, value); }
        }

        public User InvestigationLeader
        {
            get { return _investigationLeader; }
            set { SetPropertyChanged(ref _investigationLeader, value); }
        }
    }
}
