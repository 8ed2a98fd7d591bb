#region Using Directives
using System;
#endregion //Using Directives

namespace TelleVel.ViewModels.DlgService
{
    /// <summary>
    /// Represenation of a DialogCloseRequestEventArgs.
    /// </summary>
    public class DialogCloseRequestEventArgs : EventArgs
    {
        #region ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="DialogCloseRequestEventArgs"/> class.
        /// </summary>
        public DialogCloseRequestEventArgs(bool? dialogResult)
        {
            DialogResult = dialogResult;
        }
        #endregion //ctor

        #region Public Properties
        /// <summary>
        /// Gets the dialog result.
        /// </summary>
        public bool? DialogResult { get; }
        #endregion //Public Properties
    }
}
