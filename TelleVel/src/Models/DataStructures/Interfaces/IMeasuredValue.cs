/*
 * Pairs a time of type T with a value of type V, both read-only.
 */
namespace TelleVel.Models.DataStructures.Interfaces
{
    public interface IMeasuredValue<T, V>
    {
        T Time { get; }
        V Value { get; }
    }
}
