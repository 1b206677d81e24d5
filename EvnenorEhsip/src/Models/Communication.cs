/*
 * Holds one communication record as a mutable model: when and where it took place, its type,
 * concerns and category, inquirer contact details, regulatory and response data, review and
 * investigation outcome, and the users involved. Every setter passes the new value and the backing
 * field by ref to SetPropertyChanged from BaseNotifyPropertyChanged. CommunicationDateTime and
 * DisplayCommunicationDateTime are computed on each read from Date and Time, so they change
 * whenever either of those is set. The constructor stamps a new record with the current time. A
 * nested byte enum lists workflow statuses. CommunicationAreaLabel is a separate named entity
 * whose setters write their fields directly.
 */
using System;
using System.Collections.Generic;
using Evnenor.MobileCore;
using static Evnenor.Ehsip.Models.Communication.CommunicationStatusKind;

namespace Evnenor.Ehsip.Models
{
    /// <summary>
    /// Each property follows one pattern: a private field, a getter that returns it and a setter
    /// that calls SetPropertyChanged(ref field, value). A new property should copy that pattern so
    /// it behaves like the others.
    /// </summary>
    public class Communication : BaseNotifyPropertyChanged
    {
        private int? _id;

        private DateTime _createdOn;
        private DateTime _updatedOn;

        private User _createdBy;
        private User _updatedBy;

        /// <summary>
        /// Date and Time are stored separately. CommunicationDateTime takes only the calendar day
        /// from _date and the time of day from _time.
        /// </summary>
        private DateTime _date;
        private TimeSpan _time;
        private Site _site;
        private Division _division;
        private Department _department;
        private string _departmentOther;
        private string _workcell;
        private string _location;
        private string _exactLocation;

        /// <summary>
        /// Type, Subtype, Category and Severity are independent NamedEntity lookups, and this model
        /// holds no link between them.
        /// </summary>
        private CommunicationType _type;
        /// <summary>
        /// _concerns, _areaLabels and _recipients start null, unlike _groups. Code that reads
        /// Concerns, AreaLabels or Recipients on a new record must check for null before iterating.
        /// </summary>
        private List<CommunicationConcern> _concerns;
        private CommunicationSubtype _subtype;
        private string _title;
        private bool _isMediaAttentionRequired;
        private string _description;
        private string _regulatoryCitationPermit;
        /// <summary>
        /// Whole number that defaults to 0, so an unset fine and a fine set to zero look the same.
        /// </summary>
        private int _fineImposed;
        private bool _isRegulatoryActions;
        private string _regulatoryActions;

        private bool _isBusinessSensitive;
        private CommunicationCategory _category;
        private string _category_Other;
        private string _inquirerName;
        private string _inquirerOrganization;
        private string _inquirerEmail;
        private string _inquirerPhone;
        private string _inquirerAddress;
        private List<EhsStandard> _areaLabels;
        private CommunicationSeverity _severity;

        /// <summary>
        /// Both response dates are nullable and the constructor sets neither, so a new record has
        /// no due date and no response date.
        /// </summary>
        private DateTime? _inquiryResponseDueDate;
        private DateTime? _inquiryResponseDate;
        private bool _dueDateNotification;
        private string _response;

        private bool _ifInvestigationRequired;
        private string _initialReviewSummary;
        private bool _isConcernConfirmed;
        private string _immediateContainmentAction;
        private string _recommendation;
        /// <summary>
        /// Five User roles are held independently. No setter here copies one into another, for
        /// example Owner into OriginalOwner, so any link between them is kept by callers.
        /// </summary>
        private User _projectLeader;
        private User _investigationLeader;
        private User _originalOwner;

        private User _owner;

        private string _closeJustification;
        private string _closedRecommendation;

        private List<User> _recipients;

        /// <summary>
        /// Plain byte. CommunicationStatusKind below is also byte-backed, so a cast between the two
        /// keeps the value, and 0 corresponds to New.
        /// </summary>
        private byte _complaintStatusID;

        private bool _isInitialSubmit;
        
        private string _prefixId;

        /// <summary>
        /// The defaults are written through the properties rather than the fields, so each one
        /// passes through SetPropertyChanged like any later change.
        /// </summary>
        public Communication()
        {
            this.IsRegulatoryActions = false;
            this.IfInvestigationRequired = false;
            this.IsConcernConfirmed = false;
            this.IsMediaAttentionRequired = false;
            // Rebuilds the current moment from its parts, which drops everything below a second. A
            // clock at 14:05:09.734 gives Date 14:05:09, with DateTimeKind.Unspecified because
            // this constructor overload takes no kind.
            this.Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            // Time keeps the full time of day, including the sub-second part.
            // CommunicationDateTime uses Time, not the time part of Date.
            this.Time = DateTime.Now.TimeOfDay;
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
            set { SetPropertyChanged(ref _updatedOn, value); }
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
        /// Date.Date cuts Date back to midnight, and Time is then added. For example, Date at 17:40
        /// with Time 09:15 yields that same day at 09:15. A Time of 24 hours or more rolls the
        /// result into a later day.
        /// </summary>
        public DateTime CommunicationDateTime
        {
            get { return Date.Date + Time; }
        }
        /// <summary>
        /// Formats with the current culture. "tt" is that culture's AM/PM designator and "/" is
        /// replaced by its date separator. "h" is an unpadded 12-hour value, so 09:15 renders as
        /// 9:15 followed by the designator.
        /// </summary>
        public string DisplayCommunicationDateTime
        {
            get { return CommunicationDateTime.ToString("MM/dd/yyyy h:mm tt"); }
        }
        public Site Site
        {
            get { return _site; }
            set { SetPropertyChanged(ref _site, value); }
        }

        public Division Division
        {
            get { return _division; }
            set { SetPropertyChanged(ref _division, value); }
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

        public CommunicationType Type
        {
            get { return _type; }
            set { SetPropertyChanged(ref _type, value); }
        }

        public List<CommunicationConcern> Concerns
        {
            get { return _concerns; }
            set { SetPropertyChanged(ref _concerns, value); }
        }

        public CommunicationSubtype Subtype
        {
            get { return _subtype; }
            set { SetPropertyChanged(ref _subtype, value); }
        }

        public string Title
        {
            get { return _title; }
            set { SetPropertyChanged(ref _title, value); }
        }

        public bool IsMediaAttentionRequired
        {
            get { return _isMediaAttentionRequired; }
            set { SetPropertyChanged(ref _isMediaAttentionRequired, value); }
        }

        public string Description
        {
            get { return _description; }
            set { SetPropertyChanged(ref _description, value); }
        }

        public string RegulatoryCitationPermit
        {
            get { return _regulatoryCitationPermit; }
            set { SetPropertyChanged(ref _regulatoryCitationPermit, value); }
        }

        public int FineImposed
        {
            get { return _fineImposed; }
            set { SetPropertyChanged(ref _fineImposed, value); }
        }

        public bool IsRegulatoryActions
        {
            get { return _isRegulatoryActions; }
            set { SetPropertyChanged(ref _isRegulatoryActions, value); }
        }

        public string RegulatoryActions
        {
            get { return _regulatoryActions; }
            set { SetPropertyChanged(ref _regulatoryActions, value); }
        }

        public bool IsBusinessSensitive
        {
            get { return _isBusinessSensitive; }
            set { SetPropertyChanged(ref _isBusinessSensitive, value); }
        }

        public CommunicationCategory Category
        {
            get { return _category; }
            set { SetPropertyChanged(ref _category, value); }
        }

        public string Category_Other
        {
            get { return _category_Other; }
            set { SetPropertyChanged(ref _category_Other, value); }
        }

        public string InquirerName
        {
            get { return _inquirerName; }
            set { SetPropertyChanged(ref _inquirerName, value); }
        }

        public string InquirerOrganization
        {
            get { return _inquirerOrganization; }
            set { SetPropertyChanged(ref _inquirerOrganization, value); }
        }

        public string InquirerEmail
        {
            get { return _inquirerEmail; }
            set { SetPropertyChanged(ref _inquirerEmail, value); }
        }

        public string InquirerPhone
        {
            get { return _inquirerPhone; }
            set { SetPropertyChanged(ref _inquirerPhone, value); }
        }

        public string InquirerAddress
        {
            get { return _inquirerAddress; }
            set { SetPropertyChanged(ref _inquirerAddress, value); }
        }

        /// <summary>
        /// Starts as an empty list, so Groups is non-null on a new record. The setter still accepts
        /// null if a caller assigns it.
        /// </summary>
        private List<CommunicationGroup> _groups = new List<CommunicationGroup>();
        public List<CommunicationGroup> Groups
        {
            get { return _groups; }
            set { SetPropertyChanged(ref _groups, value); }
        }

        public List<EhsStandard> AreaLabels
        {
            get { return _areaLabels; }
            set { SetPropertyChanged(ref _areaLabels, value); }
        }
        public CommunicationSeverity Severity
        {
            get { return _severity; }
            set { SetPropertyChanged(ref _severity, value); }
        }

        public DateTime? InquiryResponseDueDate
        {
            get { return _inquiryResponseDueDate; }
            set { SetPropertyChanged(ref _inquiryResponseDueDate, value); }
        }

        public DateTime? InquiryResponseDate
        {
            get { return _inquiryResponseDate; }
            set { SetPropertyChanged(ref _inquiryResponseDate, value); }
        }

        public bool DueDateNotification
        {
            get { return _dueDateNotification; }
            set { SetPropertyChanged(ref _dueDateNotification, value); }
        }

        public string Response
        {
            get { return _response; }
            set { SetPropertyChanged(ref _response, value); }
        }

        public bool IfInvestigationRequired
        {
            get { return _ifInvestigationRequired; }
            set { SetPropertyChanged(ref _ifInvestigationRequired, value); }
        }

        public string InitialReviewSummary
        {
            get { return _initialReviewSummary; }
            set { SetPropertyChanged(ref _initialReviewSummary, value); }
        }

        public bool IsConcernConfirmed
        {
            get { return _isConcernConfirmed; }
            set { SetPropertyChanged(ref _isConcernConfirmed, value); }
        }

        public string ImmediateContainmentAction
        {
            get { return _immediateContainmentAction; }
            set { SetPropertyChanged(ref _immediateContainmentAction, value); }
        }

        public string Recommendation
        {
            get { return _recommendation; }
            set { SetPropertyChanged(ref _recommendation, value); }
        }

        public User ProjectLeader
        {
            get { return _projectLeader; }
            set { SetPropertyChanged(ref _projectLeader, value); }
        }

        public User InvestigationLeader
        {
            get { return _investigationLeader; }
            set { SetPropertyChanged(ref _investigationLeader, value); }
        }

        public User OriginalOwner
        {
            get { return _originalOwner; }
            set { SetPropertyChanged(ref _originalOwner, value); }
        }

        public User Owner
        {
            get { return _owner; }
            set { SetPropertyChanged(ref _owner, value); }
        }

        public string CloseJustification
        {
            get { return _closeJustification; }
            set { SetPropertyChanged(ref _closeJustification, value); }
        }

        public string ClosedRecommendation
        {
            get { return _closedRecommendation; }
            set { SetPropertyChanged(ref _closedRecommendation, value); }
        }

        public List<User> Recipients
        {
            get { return _recipients; }
            set { SetPropertyChanged(ref _recipients, value); }
        }

        public byte ComplaintStatusID
        {
            get { return _complaintStatusID; }
            set { SetPropertyChanged(ref _complaintStatusID, value); }
        }

        public bool IsInitialSubmit
        {
            get { return _isInitialSubmit; }
            set { SetPropertyChanged(ref _isInitialSubmit, value); }
        }

        public string PrefixId
        {
            get { return _prefixId; }
            set { SetPropertyChanged(ref _prefixId, value); }
        }

        /// <summary>
        /// Values are explicit and fit in a byte. New is 0, which is also the default of an unset
        /// CommunicationStatusKind. The using static at the top of the file imports these members
        /// so they can be used unqualified.
        /// </summary>
        public enum CommunicationStatusKind : byte
        {                        
            New = 0,
            CreateCAPA = 1,  
            CreateIP = 2,    
            SendRecommendation = 3, 
            Close = 4, 
            SaveDraft = 5,
            Terminate = 6
        }
    }

    /// <summary>
    /// Unlike Communication, its setters assign the fields directly with no SetPropertyChanged
    /// call.
    /// </summary>
    public class CommunicationAreaLabel : NamedEntity
    {
        private bool _isOther;
        private string _others;

        public bool IsOther
        {
            get { return _isOther; }
            set { _isOther = value; }
        }

        public string Others
        {
            get { return _others; }
            set { _others = value; }
        }
    }
}
