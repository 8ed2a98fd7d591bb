/*
 * Enumerates the value kinds an entry can take, numbered from zero in declaration order.
 */
using System;

namespace DorlaDor
{
    public enum ObjectEntryDataType
    {
            /// <summary>
            /// Only U8 is set explicitly and the rest count up from it, so I8 is 3 and UNKNOWN is
            /// 9.
            /// </summary>
            U8 = 0,
            U16,
            U32,
            I8,
            I16,
            I32,
            VS,     ///< Visible String type
            OS,     ///< Octet String type
            DOMAIN, ///< Domain type
            UNKNOWN ///< Unknown type
    }
}
