#region Using Directives
using System;
using System.Windows.Input;
using TelleVel.Properties;
#endregion //Using Directives

namespace TelleVel.ViewModels.DlgService
{
    /// <summary>
    /// A command whose sole purpose is to relay its functionality to other
    /// objects by invoking delegates. The default return value for the
    /// CanExecute method is 'true'.
    /// </summary>
    public class ActionDlgCommand : ICommand
    {
        #region Members
        private readonly Action<object> action;
        private readonly Predicate<object> predicate;
        #endregion //Members

        #region Constructors
        /// <summary>
        /// Creates a new instance of <see cref="ActionDlgCommand"/> that can always execute.
        /// </summary>
        /// <param name="action">The code to execute when the command is fired.</param>
        public ActionDlgCommand(Action<object> action) : this(action, null) { }
        /// <summary>
        /// Creates a new instance of <see cref="ActionDlgCommand"/>.
        /// </summary>
        /// <param name="action">The code to execute when the command is fired.</param>
        /// <param name="predicate">The predicate that determines whether this command can execute in its current state.</param>
        public ActionDlgCommand(Action<object> action, Predicate<object> predicate)
        {
            if(action == null)
            {
                throw new ArgumentNullException("action", Resources.ActionDlgCommand_ActionDlgCommand_You_must_specify_an_Action_T__);
            }

            this.action = action;
            this.predicate = predicate;
        }
        #endregion // Constructors

        #region ICommand Members
        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        /// <summary>
        /// Determines whether this ActionDlgCommand can be executed in its current state.
        /// </summary>
        /// <param name="parameter">The parameter passed to the predicate.</param>
        /// <returns>true if this command can be executed; otherwise, false.</returns>
        public bool CanExecute(object parameter)
        {
            if(predicate == null)
            {
                return true;
            }

            return predicate(parameter);
        }
        /// <summary>
        /// Invokes the Action.
        /// </summary>
        public void Execute()
        {
            this.Execute(null);
        }
        /// <summary>
        /// Invokes the Action.
        /// </summary>
        /// <param name="parameter">The parameter passed to the action.</param>
        public void Execute(object parameter)
        {
            action(parameter);
        }
        #endregion // ICommand Members
    }

}
