/*
 * Builds the error and warning tooltip texts for view models that report problems found in the
 * project tree. Subclasses supply the HasErrors and HasWarnings flags and the two collections.
 * Each tooltip getter walks its collection on every read, takes at most ten descriptions and joins
 * them with line breaks. Nothing is cached, so subclasses must raise PropertyChanged for the
 * tooltip properties when the collections change.
 */
using System.Collections.Generic;
using System.Text;
using lanbenia.techbase.general;
using TelleVel.Models.Enums;
using TelleVel.ViewModels.BaseControlViewModels;

namespace TelleVel.ViewModels.Base
{
    /// <summary>
    /// Base viewmodel for viewmodel types that can show error and warning tooltips
    /// </summary>
    public abstract class BaseErrorWarningReporterViewModel: BaseDetachableViewModel
    {
        /// <summary>
        /// Maximum allowed error messages
        /// </summary>
        protected const int MaxErrorMessages = 10;

        /// <summary>
        /// Maximum allowed warning messages
        /// </summary>
        protected const int MaxWarningMessages = 10;

        /// <summary>
        /// Has module entry errors
        /// </summary>
        public abstract bool HasErrors { get; }

        /// <summary>
        /// Has module entry warnings
        /// </summary>
        public abstract bool HasWarnings { get; }

        /// <summary>
        /// Gets all errors from the project tree
        /// </summary>
        /// <returns>Errors collection</returns>
        protected abstract IEnumerable<ZenneTraErrorType> GetProjectTreeErrors();

        /// <summary>
        /// Gets all warnings from the project tree
        /// </summary>
        /// <returns>Warnings collection</returns>
        protected abstract IEnumerable<ZenneTraWarningType> GetProjectTreeWarnings();

        /// <summary>
        /// Error messages
        /// </summary>
        public virtual string ErrorToolTipMessage
        {
            get
            {
                var errors = new StringBuilder();

                var treeErrors = GetProjectTreeErrors();

                var maximumErrorMessages = MaxErrorMessages;
                string previousMessage = null;
                // Each description is held back one step and appended with a line break only once
                // a later one arrives, so the text never ends in a line break: errors A, B and C
                // give "A", newline, "B", newline, "C".
                foreach (var error in treeErrors)
                {
                    if (previousMessage != null)
                    {
                        errors.AppendLine(previousMessage);
                    }
                    previousMessage = error.GetDescription();

                    // The counter starts at ten and the loop breaks when it reaches zero, so with
                    // twelve errors only the first ten are shown and the rest of the sequence is
                    // not enumerated.
                    --maximumErrorMessages;
                    if (maximumErrorMessages == 0)
                    {
                        break;
                    }
                }

                // An empty collection leaves previousMessage null, and the tooltip is an empty
                // string.
                if (previousMessage != null)
                {
                    errors.Append(previousMessage);
                }

                return errors.ToString();                
            }
        }

        /// <summary>
        /// Warning messages
        /// </summary>
        public virtual string WarningToolTipMessage
        {
            get
            {
                var warnings = new StringBuilder();

                var treeWarnings = GetProjectTreeWarnings();

                var maximumWarningMessages = MaxWarningMessages;
                string previousMessage = null;
                // Same held-back joining and ten-item limit as the error tooltip.
                foreach (var warning in treeWarnings)
                {
                    if (previousMessage != null)
                    {
                        warnings.AppendLine(previousMessage);
                    }
                    previousMessage = warning.GetDescription();

                    --maximumWarningMessages;
                    if (maximumWarningMessages == 0)
                    {
                        break;
                    }
                }

                if (previousMessage != null)
                {
                    warnings.Append(previousMessage);
                }

                return warnings.ToString();
            }
        }
    }
}
