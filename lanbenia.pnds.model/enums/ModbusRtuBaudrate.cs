namespace lanbenia.pnds.model.enums
{
    /// <summary>
    /// Baud rates of a Modbus RTU bus; each value is the rate in bits per second.
    /// </summary>
    public enum ModbusRtuBaudrate : uint
    {
        Baud_7200 = 7200,
        Baud_9600 = 9600,
        Baud_14400 = 14400,
        Baud_19200 = 19200,
        Baud_38400 = 38400,
        Baud_56000 = 56000,
        Baud_57600 = 57600,
        Baud_115200 = 115200,
        Baud_128000 = 128000,
        Baud_256000 = 256000
    }
}
