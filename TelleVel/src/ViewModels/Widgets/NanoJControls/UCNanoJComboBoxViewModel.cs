/*
 * Shows a variable as a drop-down limited to its allowed values, and keeps the stored value and
 * the selected entry in step through the base Value property.
 */
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using TelleVel.Models.NanoJ;

namespace TelleVel.ViewModels.Widgets.NanoJControls
{
    public class UCNanoJComboBoxViewModel : UCNanoJBaseViewModel
    {
        private NanoJVariable variable;
        private NanoJEnumValue selectedValue;
        private ObservableCollection<NanoJEnumValue> allowedValues;

        public UCNanoJComboBoxViewModel(NanoJVariable variableItem): base(variableItem)
        {
            variable = variableItem;
            AllowedValues = new ObservableCollection<NanoJEnumValue>(variableItem.AllowedValues);
            // A stored value that is not in the list is replaced by the first allowed one, or by
            // an empty string when the list is empty, so a matching entry exists whenever one can.
            if(variableItem.AllowedValues.FirstOrDefault(value => value.Value == variable.Value) == null)
            {
                variable.Value = AllowedValues.Count > 0 ? AllowedValues[0].Value : string.Empty;
            }

            if(AllowedValues.Count > 0)
            {
                SelectedValue = AllowedValues.FirstOrDefault(value => value.Value == variable.Value);
            }
        }

        public NanoJEnumValue SelectedValue 
        {
            get => selectedValue;
            set
            {
                selectedValue = value;                
                // Pushes the choice into the variable through the base setter; a null selection
                // stores null.
                Value = selectedValue?.Value;                
                RaisePropertyChanged(nameof(SelectedValue));
            }
        }

        public ObservableCollection<NanoJEnumValue> AllowedValues 
        { 
            get => allowedValues;
            set
            {
                allowedValues = value; 
                RaisePropertyChanged(nameof(AllowedValues));
            }
        }
    }
}
