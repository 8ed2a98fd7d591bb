/*
 * Gives model objects a PropertyChanged event that is raised on the context captured as the UI
 * context, and a disposal that detaches subscribers. Subclasses store values through SetProperty,
 * which compares, assigns and then raises the event. The event is raised directly on the UI
 * thread, or marshalled there by Post, or by Send in the synchronous form. RemoveSubscribers drops
 * either every handler or only those whose target lies outside the list CreateListOfContextObjects
 * returns.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TelleVel.Models.Interfaces;

namespace TelleVel.Models
{
    /// <summary>
    /// Base of the model objects that publish property changes. A change raised away from the
    /// thread that created the first publisher (the UI thread) is posted to that thread's
    /// context; the synchronous form waits for it.
    /// </summary>
    [Serializable]
    public abstract class PropertyChangedPublisher : IPropertyChangedPublisher
    {
        /// <summary>
        /// Captured once with the static fields; if no context exists on that thread the value is
        /// null, and then every thread counts as main, so events run on the caller's thread.
        /// </summary>
        private static readonly SynchronizationContext mainContext = SynchronizationContext.Current;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [System.Xml.Serialization.XmlIgnore]
        public bool Disposed { get; protected set; }

        public static bool IsMainThreadContext()
        {
            return mainContext == null || SynchronizationContext.Current == mainContext;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Returns false when already disposed so overrides can skip their own cleanup; Disposed is
        /// set even when disposing is false.
        /// </summary>
        internal virtual bool Dispose(bool disposing)
        {
            if (Disposed) return false;
            if (disposing)
            {
                RemoveSubscribers(false);
            }
            Disposed = true;
            return true;
        }

        public virtual void RemoveSubscribers(bool outsideContextOnly)
        {
            if (PropertyChanged == null) return;
            if (!outsideContextOnly)
            {
                PropertyChanged = null;
                return;
            }
            // Handlers whose target is in this list are kept; static handlers, whose target is
            // null, are removed in every case.
            IList<object> context = CreateListOfContextObjects();
            foreach (PropertyChangedEventHandler handler in PropertyChanged.GetInvocationList())
            {
                if (handler.Target == null || !context.Contains(handler.Target))
                {
                    PropertyChanged -= handler;
                }
            }
        }

        /// <summary>
        /// Removes the subscribers of a publisher, or of every publisher in a collection.
        /// </summary>
        public static void RemoveSubscribers(object publisherOrCollection)
        {
            if (publisherOrCollection is IPropertyChangedPublisher publisher)
            {
                publisher.RemoveSubscribers(false);
            }
            else if (publisherOrCollection is System.Collections.IEnumerable collection)
            {
                foreach (var item in collection.OfType<IPropertyChangedPublisher>().ToList())
                {
                    item.RemoveSubscribers(false);
                }
            }
        }

        /// <summary>
        /// Overrides can add further objects, such as children, whose handlers on this object
        /// should survive RemoveSubscribers(true).
        /// </summary>
        public virtual IList<object> CreateListOfContextObjects()
        {
            return new List<object> { this };
        }

        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler == null) return;
            if (IsMainThreadContext())
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
            else
            {
                // Post returns at once; the event is read again when the callback runs, so
                // handlers removed in between are not called.
                mainContext.Post(_ => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)), null);
            }
        }

        public void RaisePropertyChanged<T>(System.Linq.Expressions.Expression<Func<T>> propertyExpression)
        {
            // Expects a body such as () => Name; any other body makes the cast throw
            // InvalidCastException.
            RaisePropertyChanged(((System.Linq.Expressions.MemberExpression)propertyExpression.Body).Member.Name);
        }

        public void SynchronousRaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler == null) return;
            if (IsMainThreadContext())
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
            else
            {
                // Send blocks the calling thread until the handlers have run on the UI thread.
                mainContext.Send(_ => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)), null);
            }
        }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref field, value, SetPropertyFlag.RaisePropertyChanged, propertyName);
        }

        protected bool SetProperty<T>(ref T field, T value, SetPropertyFlag flags, [CallerMemberName] string propertyName = null)
        {
            // Equal values under the default comparer change nothing and raise nothing; the true
            // result lets callers raise dependent properties only on a real change.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            if (flags == SetPropertyFlag.SynchronousRaisePropertyChanged)
            {
                SynchronousRaisePropertyChanged(propertyName);
            }
            else if (flags == SetPropertyFlag.RaisePropertyChanged)
            {
                RaisePropertyChanged(propertyName);
            }
            return true;
        }
    }
}
