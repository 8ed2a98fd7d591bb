namespace TelleVel.ViewModels.Dialogs
{
    /// <summary>
    /// Decides whether an object dictionary element stays visible in the object dictionary tree.
    /// </summary>
    public delegate bool OdElementFilterDelegate(OdElement element);

    /// <summary>
    /// Decides whether an object dictionary group stays visible in the object dictionary tree.
    /// </summary>
    public delegate bool OdGroupFilterDelegate(OdGroup group);
}
