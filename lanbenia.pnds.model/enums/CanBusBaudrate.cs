namespace lanbenia.pnds.model.enums
{
    /// <summary>
    /// Baud rates of a CAN bus.
    /// </summary>
    public enum CanBusBaudrate
    {
        Baud_1000K,
        Baud_500K,
        Baud_250K,
        Baud_125K,
        Baud_50K,
        Baud_20K,
        Baud_10K,
        /// <summary>
        /// Set on a device only (no bus adapter opens it), so the bus settings leave it out. Last, so
        /// the others keep their numbers, which projects save and the bus settings use as positions.
        /// </summary>
        Baud_800K
    }
}
