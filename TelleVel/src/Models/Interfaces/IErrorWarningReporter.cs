
/*
 * Merges error and warning reporting with property-change notification under one interface.
 */
using TelleVel.Models.Enums;
using TelleVel.Tree.Interfaces;

namespace TelleVel.Models.Interfaces
{
    public interface IErrorWarningReporter:IErrorReporter, IWarningReporter, System.ComponentModel.INotifyPropertyChanged
    {
    }
}
