namespace lanbenia.pnds.model.enums
{
    /// <summary>
    /// SDO access right of an object dictionary sub entry.
    /// </summary>
    public enum ObjectAccess
    {
        NoAccess = 0x00,
        ReadOnly = 0x01,
        WriteOnly = 0x02,
        ReadWrite = 0x03
    }
}
