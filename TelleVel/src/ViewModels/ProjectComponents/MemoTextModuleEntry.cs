using System.Globalization;
using TelleVel.Models;
using TelleVel.Models.DataEntries;
using TelleVel.Properties;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using TelleVel.ViewModels;

namespace TelleVel.ViewModels.ProjectComponents;

/// <summary>
///     Represents a memo text module entry.
/// </summary>
[Serializable]
public class MemoTextModuleEntry : ModuleEntry
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="MemoTextModuleEntry" /> class.
    /// </summary>
    public MemoTextModuleEntry()
    {
        ViewModelLocator locator = new ViewModelLocator();

        string str =locator.GlobalRandGenerator_4.ToString(CultureInfo.InvariantCulture);

        Type = ModuleEntryType.MemoTextControl;
        AddDataEntry(new DataEntry<string>
        {
            Name = string.Format(Resources.MemoTextModuleEntry_MemoTextModuleEntry_MemoText__0_, str)
        });
    }
}
