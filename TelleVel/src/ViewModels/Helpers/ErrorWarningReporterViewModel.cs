/*
 * Adapts an IErrorWarningReporter from the project tree to the tooltip view model base. The error
 * and warning flags and lists are read straight from the reporter, and its change notices are
 * relayed so bound tooltips refresh. Detach must be called to drop the subscription the
 * constructor makes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using TelleVel.Models.Interfaces;
using TelleVel.Models.Enums;
using TelleVel.ViewModels.Base;

namespace TelleVel.ViewModels.Helpers
{
    /// <summary>
    /// Viewmodel for checking and displaying the module entry's error and warnings
    /// </summary>
    public class ErrorWarningReporterViewModel: BaseErrorWarningReporterViewModel
    {
        private readonly IErrorWarningReporter errorWarningReporter;
        
        /// <summary>
        /// Creates a new object of ErrorWarningReporterViewModel
        /// </summary>
        /// <param name="reporter">Error/Warning reporter for the project tree</param>
        public ErrorWarningReporterViewModel(IErrorWarningReporter reporter)
        {
            errorWarningReporter = reporter;
            // A null reporter makes this subscription throw NullReferenceException.
            errorWarningReporter.PropertyChanged += ErrorWarningReporterPropertyChanged;
        }

        /// <inheritdoc cref="BaseErrorWarningReporterViewModel.Detach"/>
        public override void Detach()
        {
            errorWarningReporter.PropertyChanged -= ErrorWarningReporterPropertyChanged;
            
            base.Detach();
        }

        /// <inheritdoc />
        public override bool HasErrors => errorWarningReporter.HasErrors;

        /// <inheritdoc />
        public override bool HasWarnings => errorWarningReporter.HasWarnings;

        /// <inheritdoc />
        protected override IEnumerable<ZenneTraErrorType> GetProjectTreeErrors() => errorWarningReporter.CollectTreeErrors();

        /// <inheritdoc />
        protected override IEnumerable<ZenneTraWarningType> GetProjectTreeWarnings() => errorWarningReporter.CollectTreeWarnings();

        private void ErrorWarningReporterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change of HasErrors also raises ErrorToolTipMessage, because that text is built on
            // each read and the view must be told to read it again; warnings are handled the same
            // way.
            if (e.PropertyName == nameof(IErrorWarningReporter.HasErrors))
            {
                RaisePropertyChanged(nameof(HasErrors));
                RaisePropertyChanged(nameof(ErrorToolTipMessage));
            }
            else if (e.PropertyName == nameof(IErrorWarningReporter.HasWarnings))
            {
                RaisePropertyChanged(nameof(HasWarnings));
                RaisePropertyChanged(nameof(WarningToolTipMessage));
            }
        }
    }
}
