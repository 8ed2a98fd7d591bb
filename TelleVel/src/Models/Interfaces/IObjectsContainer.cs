using System.ComponentModel;

namespace TelleVel.Models.Interfaces
{
    //sets the owner on containing objects
    public interface IObjectsContainer : INotifyPropertyChanged
    {
        void PlaceObjectInContainer(IContainedObject containedObject);
    }
}
