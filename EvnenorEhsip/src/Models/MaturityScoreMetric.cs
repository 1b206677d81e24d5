namespace Evnenor.Ehsip.Models
{
    /// <summary>
    /// Named maturity score. NameValue formats it as "Name - Value", and a null part renders as
    /// empty.
    /// </summary>
    public class MaturityScoreMetric
    {
        public string Name { get; set; }
        public decimal? Score { get; set; }
        public string Value { get; set; }
        public string NameValue { get { return string.Format("{0} - {1}", Name, Value); } }
    }
}
