namespace Evnenor.Ehsip.Models
{
    /// <summary>
    /// Named location lookup that adds no members to NamedEntity.
    /// </summary>
    public class Location : NamedEntity
    {

    }
}
