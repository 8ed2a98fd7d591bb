/*
 * Shows device information as a list of string pairs. The list arrives by messenger under a token
 * taken from the resources, and each message replaces the whole list and notifies the view.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using TelleVel.Models;
using TelleVel.Properties;
using System.Collections.Generic;

namespace TelleVel.ViewModels.Tabs
{
    public class InformationViewModel : ViewModelBase
    {
        private List<Info<string, string>> info;

        public InformationViewModel()
        {
            MessengerInstance.Register<List<Info<string, string>>>(this, Resources.UCEthernetSettingsViewModel_WriteDeviceSettings_Info, value => Info = value);
        }

        public List<Info<string, string>> Info
        {
            get => info;
            set
            {
                info = value;
                RaisePropertyChanged();
            }
        }
    }
}
