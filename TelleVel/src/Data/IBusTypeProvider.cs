/*
 * Exposes the selected bus type read-only, with property-change notification for observers.
 */
using DorlaDor;
using System.ComponentModel;

namespace TelleVel.Data;

public interface IBusTypeProvider : INotifyPropertyChanged {
    BusType SelectedBusType { get; }
}
