using TelleVel.Models.Interfaces;

namespace TelleVel.Models
{
    /// <summary>
    /// A publisher that is bound to the holder of the hardware (the system whose device it reaches):
    /// either itself when it is a holder, the holder of another object it is linked to, or the
    /// holder that a derived class looks up (Item looks up its parents). When the holder changes,
    /// HardwareConnectivityChanged tells the derived class, unless notification is off.
    /// </summary>
    [Serializable]
    public abstract class HardwareConnectivityPropertyChangedPublisher : PropertyChangedPublisher, IHardwareConnectivity
    {
        [NonSerialized]
        private IHardwareConnectivityHolder holder;
        [NonSerialized]
        private IHardwareConnectivity linkedConnectivity;
        private bool notificationEnabled = true;

        public bool EnableHardwareConnectivityNotification(bool enable)
        {
            bool previous = notificationEnabled;
            notificationEnabled = enable;
            if (enable && !previous)
            {
                CheckForHardwareConnectivityChanged();
            }
            return previous;
        }

        public bool LinkToAnotherHardwareConnectivity(IHardwareConnectivity hardwareConnectivity)
        {
            if (ReferenceEquals(hardwareConnectivity, this) || ReferenceEquals(linkedConnectivity, hardwareConnectivity))
            {
                return false;
            }
            linkedConnectivity = hardwareConnectivity;
            CheckForHardwareConnectivityChanged();
            return true;
        }

        public IHardwareConnectivity GetRealHardwareConnectivity()
        {
            return GetHardwareConnectivity();
        }

        public bool IsHardwareConnectivity()
        {
            return GetRealHardwareConnectivity() != null;
        }

        public virtual bool IsHolderHardwareConnectivity()
        {
            return this is IHardwareConnectivityHolder;
        }

        public IHardwareConnectivity GetHardwareConnectivity(bool lookupHolder = true)
        {
            if (holder == null && lookupHolder)
            {
                holder = LookupHardwareConnectivityHolder();
            }
            return holder;
        }

        public void SetHardwareConnectivityHolder(IHardwareConnectivityHolder newHolder)
        {
            if (ReferenceEquals(holder, newHolder)) return;
            bool wasConnected = holder != null;
            holder = newHolder;
            if (notificationEnabled && (wasConnected || newHolder != null))
            {
                HardwareConnectivityChanged(newHolder != null);
            }
        }

        protected virtual IHardwareConnectivityHolder LookupHardwareConnectivityHolder()
        {
            if (IsHolderHardwareConnectivity())
            {
                return (IHardwareConnectivityHolder)this;
            }
            return linkedConnectivity?.GetRealHardwareConnectivity() as IHardwareConnectivityHolder;
        }

        protected virtual void CheckForHardwareConnectivityChanged()
        {
            SetHardwareConnectivityHolder(LookupHardwareConnectivityHolder());
        }

        protected virtual void HardwareConnectivityChanged(bool connectivity)
        {
            RaisePropertyChanged(nameof(IsHardwareConnectivity));
        }
    }
}
