namespace TelleVel.ViewModels.DlgService
{
    /// <summary>
    /// Marks a window of the program's own dialogs (built on the dialog window base).
    /// </summary>
    public interface IBaseDialog
    {
    }
}
