using System.Collections.Generic;

namespace Evnenor.Ehsip.Models
{
    /// <summary>
    /// Incident reports in three lists: new, overdue and unassigned records.
    /// </summary>
    public class IncidentReportSummary
    {
        public List<IncidentReport> NewRecords { get; set; }
        public List<IncidentReport> OverdueRecords { get; set; }
        public List<IncidentReport> UnassignedRecords { get; set; }
    }
}
