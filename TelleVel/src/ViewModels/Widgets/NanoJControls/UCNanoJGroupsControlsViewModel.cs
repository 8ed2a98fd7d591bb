/*
 * Builds one expandable group from a variable array. Each variable becomes a text box, drop-down
 * or eight-input view model, chosen by its control type and kept in the array's order. Each child
 * takes its visibility and enabled state from the model's flags. The group's expanded state is
 * stored on the model object itself.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using GalaSoft.MvvmLight;
using TelleVel.Models.Enums;
using TelleVel.Models.NanoJ;

namespace TelleVel.ViewModels.Widgets.NanoJControls
{
    public class UCNanoJGroupsControlsViewModel : ViewModelBase
    {
        private ObservableCollection<ViewModelBase> nanoJVariablesControls = new ObservableCollection<ViewModelBase>();
        private readonly NanoJVariableArray variablesGroup;

        public UCNanoJGroupsControlsViewModel(NanoJVariableArray variablesGroup)
        {
            this.variablesGroup = variablesGroup;
            // The name and description are copied once here, so later changes on the model do not
            // reach these properties.
            VariableItemName = this.variablesGroup.Name;
            VariableItemDescription = this.variablesGroup.Description;
            foreach (var variable in this.variablesGroup.Variables)
            {
                // Any control type other than these three throws NotSupportedException, so one
                // unsupported variable stops the whole group from being built.
                switch(variable.ControlType)
                {
                    case NanoJVisualComponents.NG_TextBox:
                        // The initializer runs after the child's constructor. Visible 0 collapses
                        // the control and any other number shows it; Enabled 0 disables it and any
                        // non-zero value enables it.
                        nanoJVariablesControls.Add(new UCNanoJTextBoxViewModel(variable)
                        {
                             Visibility = variable.Visible == 0 ? Visibility.Collapsed : Visibility.Visible,
                             IsEnabled = variable.Enabled != 0
                        }); 
                        break;
                    case NanoJVisualComponents.NG_CombBox:
                        nanoJVariablesControls.Add(new UCNanoJComboBoxViewModel(variable)
                        {
                            Visibility = variable.Visible == 0 ? Visibility.Collapsed : Visibility.Visible,
                            IsEnabled = variable.Enabled != 0
                        }); 
                        break;
                    case NanoJVisualComponents.NG_8Din:
                        nanoJVariablesControls.Add(new UCNanoJ8BitViewModel(variable)
                        {
                            Visibility = variable.Visible == 0 ? Visibility.Collapsed : Visibility.Visible,
                            IsEnabled = variable.Enabled != 0
                        }); 
                        break;

                    default:
                        throw new NotSupportedException();
                }
            }

            RaisePropertyChanged(nameof(NanoJVariablesControls));
        }

        public bool IsExpanded 
        {
            get => variablesGroup.IsExpanded;
            set
            {
                // Writes through to the model only on a real change, so the state is held by the
                // model group rather than by this view model.
                if(variablesGroup.IsExpanded != value)
                {
                    variablesGroup.IsExpanded = value;
                    RaisePropertyChanged(nameof(IsExpanded));
                }
            }
        }

        public bool IsLevelVisible
        {
            get => true;
        }

        public string VariableItemDescription { get; private set; }

        public string VariableItemName { get; private set; }

        public ObservableCollection<ViewModelBase> NanoJVariablesControls 
        { 
            get => nanoJVariablesControls;
            set
            {
                nanoJVariablesControls = value;
                RaisePropertyChanged(nameof(NanoJVariablesControls));
            }
        }
    }
}
