namespace TelleVel.Tree.Interfaces
{
    /// <summary>
    /// For objects that require initialization after construction and registration,
    /// but before the containing tree becomes fully active.
    /// </summary>
    public interface IInitiiable
    {
        void Init();
    }
}
