using GalaSoft.MvvmLight;
using TelleVel.ViewModels.Widgets.Interfaces;

namespace TelleVel.ViewModels.BaseControlViewModels
{
    /// <summary>
    /// Base class for detachable viewmodels
    /// </summary>
    public abstract class BaseDetachableViewModel : ViewModelBase, IDetachable
    {
        #region Methods

        #region IDetachable Members

        /// <inheritdoc />
        public virtual void Detach()
        {
            // remove event handlers before destroying
            Cleanup();
        }
        
        #endregion // IDetachable Members
        #endregion // Methods
    }
}
