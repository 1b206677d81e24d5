namespace Evnenor.Ehsip.Models
{
    /// <summary>
    /// An entity that can be cached in a list by EntityManager.
    /// </summary>
    public interface IEntity
    {
        object Key { get; }
    }
}
