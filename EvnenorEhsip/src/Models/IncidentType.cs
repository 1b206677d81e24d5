namespace Evnenor.Ehsip.Models
{
    /// <summary>
    /// Named incident type that adds a good-catch flag.
    /// </summary>
    public class IncidentType : NamedEntity
    {
        public bool IsGoodCatch { get; set; }
    }
}
