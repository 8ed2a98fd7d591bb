using System.ComponentModel;

namespace TelleVel.Models.Interfaces
{
    public interface IContainedObject : INotifyPropertyChanged
    {
        // link to the object owner
        object Container { get; }

    }
}
