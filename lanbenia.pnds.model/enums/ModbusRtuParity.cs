namespace lanbenia.pnds.model.enums
{
    /// <summary>
    /// Parity of a Modbus RTU bus.
    /// </summary>
    public enum ModbusRtuParity
    {
        None,
        Odd,
        Even
    }
}
