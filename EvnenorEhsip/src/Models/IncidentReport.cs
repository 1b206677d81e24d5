/*
 * Plain incident-report record with auto-properties and no change notification: reporter contact
 * details, incident types, when and where the incident happened, descriptive text and
 * justifications, status, prefix, report type and version number.
 */
using System;
using System.Collections.Generic;

namespace Evnenor.Ehsip.Models
{
    public class IncidentReport
    {
        public int Id { get; set; }
        public int IncidentId { get; set; }
        public string ReporterName { get; set; }
        public string ReporterEmail { get; set; }
        public string ReporterPhone { get; set; }
        public List<IncidentType> IncidentTypes { get; set; }
        /// <summary>
        /// A string held beside the IncidentTypes list. Nothing in this class keeps the two in
        /// agreement.
        /// </summary>
        public string selectedIncidentTypes { get; set; }
        /// <summary>
        /// Non-nullable, like ReportingDate, so both read as DateTime.MinValue until they are
        /// assigned.
        /// </summary>
        public DateTime IncidentDate { get; set; }
        public Site Site { get; set; }
        public Division Division { get; set; }
        public CityCountry City { get; set; }
        public Department Department { get; set; }
        public string DepartmentOther { get; set; }
        public string Workcell { get; set; }
        public Location Location { get; set; }
        public string LocationDetails { get; set; }
        public string Description { get; set; }
        public string Witnesses { get; set; }
        public string Justification { get; set; }
        public string TerminateJustification { get; set; }
        public string IncidentReportStatus { get; set; }
        public string PrefixId { get; set; }
        public DateTime ReportingDate { get; set; }
        public byte? ReportType { get; set; }
        public long? VersionNumber { get; set; }
    }
}
