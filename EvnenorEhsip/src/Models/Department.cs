/*
 * Named department lookup that adds a flag marking the entry as "other".
 */
namespace Evnenor.Ehsip.Models
{
    public class Department : NamedEntity
    {
        public bool IsOther { get; set; }
    }
}
