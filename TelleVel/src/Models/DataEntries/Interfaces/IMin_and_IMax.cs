/*
 * Generic settable Min and Max properties, usable separately or together.
 */
namespace TelleVel.Models.DataEntries.Interfaces
{
    public interface IMin<T>
    {
        public T Min { get; set; }
    }

    public interface IMax<T>
    {
        public T Max { get; set; }
    }
}
