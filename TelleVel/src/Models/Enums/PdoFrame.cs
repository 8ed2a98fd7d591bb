namespace TelleVel.Models.Enums
{
    /// <summary>
    /// PDO Frame type
    /// </summary>
    public enum PdoFrame
    {
        CanBaseFrame = 0,
        CanExtendedFrame = 1
    }
}
