/*
 * Lists the control kinds for showing actual values, fixed at 0 to 4, each with Description
 * display text; Unknown is 0, the default value.
 */
using System.ComponentModel;
using System.Resources;

namespace TelleVel.Enums
{
    public enum ActualValuesControlTypeEnum
    {
        [Description("Unknown Control")]
        Unknown = 0,
        [Description("Standard Text Control")]
        StandardTextControl = 1,
        [Description("8 Led Control")]
        Led8Control = 2,
        [Description("1 Led Control")]
        Led1Control = 3,
        [Description("Text Value Control")]
        TextValuesControl = 4,
    }
}
