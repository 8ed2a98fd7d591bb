namespace lanbenia.pnds.model.enums
{
    /// <summary>
    /// PDO mapping direction allowed for an object dictionary sub entry.
    /// </summary>
    public enum ObjectPdoMapping
    {
        No = 0x00,
        Rx = 0x01,
        Tx = 0x02,
        RxTx = 0x03
    }
}
