/*
 * Slider view model that forwards a data entry to the base only when its type implements some
 * IMinMax<T>. Any other entry is silently dropped, so the base keeps whatever entry it already
 * had.
 */
using System.Linq;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectTree;

namespace TelleVel.ViewModels.Widgets;

public class UCSliderViewModel : UCBaseViewModel
{
    public UCSliderViewModel(ModuleEntry moduleEntry, ModuleEntryTreeViewModel parentViewModel) : base(moduleEntry, parentViewModel) { }
    protected override void SetDataEntry(DataEntryBase newDataEntry)
    {
        // Checks the generic definition of each interface because the type argument of IMinMax is
        // unknown here.
        var isDataEntryMinMax = newDataEntry.GetType().GetInterfaces().Any(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IMinMax<>));
        if (isDataEntryMinMax)
        {
            base.SetDataEntry(newDataEntry);
        }
    }
}
