/*
 * Numerically, 3 shares bit 1 with RaisePropertyChanged, so 3 & 1 equals 1.
 */
using System.Runtime.CompilerServices;

namespace TelleVel.Models
{
    public enum SetPropertyFlag
    {
        DontRaisePropertyChanged = 0,
        RaisePropertyChanged = 1,
        SynchronousRaisePropertyChanged = 3,
    }

}
