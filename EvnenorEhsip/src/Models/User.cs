namespace Evnenor.Ehsip.Models
{
    /// <summary>
    /// A person known to the server: the signed-in user (stored on the device), and the people
    /// in site, owner and search lists.
    /// </summary>
    public class User
    {
        public int Id { get; set; }

        public string FullName { get; set; }

        public string EmployeeNumber { get; set; }

        public string FullNameEmployeeNumber => string.IsNullOrEmpty(EmployeeNumber) ? FullName : $"{FullName} ({EmployeeNumber})";

        public string EmailAddress { get; set; }

        public string WorkPhoneNumber { get; set; }

        public Site DefaultSite { get; set; }

        public bool IsExecutiveAdmin { get; set; }

        public bool IsExecutiveViewAuthorized { get; set; }

        public bool IsIncidentSummaryViewAuthorized { get; set; }

        public bool IsSystemAdmin { get; set; }

        public bool IsDivisionalAdmin { get; set; }

        public bool IsCorporateAdmin { get; set; }
    }

    /// <summary>
    /// Stored once the first sign-in on the device has happened.
    /// </summary>
    public class VerifyNewUser
    {
        public bool NewUser { get; set; }
    }
}
