namespace DorlaDor
{
    /// <summary>
    /// The kind of bus a bus adapter drives.
    /// </summary>
    public enum BusType
    {
        UNKNOWN,
        CAN_BUS,
        MODBUS_RTU,
        MODBUS_TCP,
        USB,
        RESTFUL,
        PROFINET,
        ETHERCAT
    }
}
