using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace TelleVel.Data
{
    /// <summary>
    /// A read-only view of an observable collection whose collection change event is public.
    /// </summary>
    public class ReadOnlyObservableCollectionWithEvents<T> : ReadOnlyObservableCollection<T>
    {
        public ReadOnlyObservableCollectionWithEvents(ObservableCollection<T> list) : base(list)
        {
        }

        public new event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add => ((INotifyCollectionChanged)this).CollectionChanged += value;
            remove => ((INotifyCollectionChanged)this).CollectionChanged -= value;
        }
    }
}
