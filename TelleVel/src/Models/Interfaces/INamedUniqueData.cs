/*
 * Unique data that also carries a settable name.
 */
namespace TelleVel.Models.Interfaces
{
    public interface INamedUniqueData : IUniqueData
    {
        string Name { get; set; }
    }
}
