/*
 * The value kinds an entry can hold. Each Description repeats its member name, and VS is set to 9.
 */
using System.ComponentModel;

namespace TelleVel.Enums
{
    public enum ValueTypes
    {
        [Description("Bool")] Bool = 0,
        [Description("I8")] I8 = 1,
        [Description("U8")] U8 = 2,
        [Description("I16")] I16 = 3,
        [Description("U16")] U16 = 4,
        [Description("I32")] I32 = 5,
        [Description("U32")] U32 = 6,
        [Description("VS")] VS = 9,
    };
}
