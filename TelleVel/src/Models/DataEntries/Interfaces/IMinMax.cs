namespace TelleVel.Models.DataEntries.Interfaces
{
    /// <summary>
    /// A data entry whose value is bounded (a slider shows it).
    /// </summary>
    public interface IMinMax<T> : IMin<T>, IMax<T>
    {
    }
}
