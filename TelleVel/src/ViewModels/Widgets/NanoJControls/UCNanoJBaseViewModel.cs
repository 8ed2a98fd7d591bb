/*
 * Base for the per-variable controls: it wraps one model variable and reads and writes its text
 * value directly. It also holds the enabled and visibility flags, which the group view model sets
 * after construction. Clicking any control sends a notification through the messenger.
 */
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using TelleVel.Models.NanoJ;
using TelleVel.Properties;

namespace TelleVel.ViewModels.Widgets.NanoJControls
{
    public class UCNanoJBaseViewModel : ViewModelBase
    {
        private readonly NanoJVariable variableItem;
        private bool isEnabled;
        private Visibility visibility;

        public UCNanoJBaseViewModel(NanoJVariable variableItem)
        {
            this.variableItem = variableItem;
        }

        public RelayCommand UserControlClick
        {
            // Returns a new command object every time it is read.
            get => new RelayCommand(OnUserControlClick);
        }

        public ViewModelBase CurrentControl
        {
            get => this;
        }

        public string Description
        {
            get => variableItem.Description;
        }

        public bool IsControlVisible
        {
            get => true;
        }

        public bool IsEnabled 
        { 
            get => isEnabled;
            set
            {
                isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public Visibility Visibility 
        { 
            get => visibility;
            set
            {
                visibility = value;
                RaisePropertyChanged(nameof(Visibility));
            }
        }

        public string Value
        {
            get => variableItem.Value;
            set
            {
                // Only a real change writes to the model and notifies; ToolTip is raised as well
                // because it is built from the same value.
                if(variableItem.Value != value)
                {
                    variableItem.Value = value;
                    RaisePropertyChanged(nameof(Value));
                    RaisePropertyChanged(nameof(ToolTip));
                }
            }
        }

        public string ToolTip
        {
            // Formats the current value into the tooltip text taken from the resources.
            get => string.Format($"{Resources.UCNanoJBaseViewModel_ToolTip_Value___0_}", variableItem.Value);
        }

        private void OnUserControlClick()
        {
            // Sent without a target, so any recipients registered for notification messages
            // receive it.
            MessengerInstance.Send(new NotificationMessage("ActivateProjectMessageAction"));
        }
    }
}
