using GalaSoft.MvvmLight;

namespace TelleVel.ViewModels
{
    /// <summary>
    /// The script view model the locator registers and hands out as ScriptInstance; nothing in the
    /// program asks more of it.
    /// </summary>
    public class ScriptViewModel : ViewModelBase
    {
    }
}
