using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TelleVel.Models.Interfaces
{
    // publisher interface
    public interface IPropertyChangedPublisher : IDisposable, INotifyPropertyChanged
    {
        bool Disposed { get; }

        // remove subscribers outside the object context if possible
        // parameter tells: outsideContextOnly- move subscribers oustide the context to separate context

        void RemoveSubscribers(bool outsideContextOnly);

        IList<object> CreateListOfContextObjects();
        void RaisePropertyChanged([CallerMemberName] string propertyName = null);
        void SynchronousRaisePropertyChanged([CallerMemberName] string propertyName = null);
    }
}
