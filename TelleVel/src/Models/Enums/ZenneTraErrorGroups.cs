namespace TelleVel.Models.Enums
{
    /// <summary>
    /// Groups of errors that are cleared together: those found by checking the device's
    /// object dictionary, which exist only while online.
    /// </summary>
    public static class ZenneTraErrorGroups
    {
        public static readonly IReadOnlyList<ZenneTraErrorType> OdErrors = new[]
        {
            ZenneTraErrorType.DeviceOdInvalidValue,
            ZenneTraErrorType.DeviceOdTypeMismatch,
            ZenneTraErrorType.DeviceOdNoWriteAccess,
            ZenneTraErrorType.DeviceOdUnsupportedAccess,
        };

        public static readonly IReadOnlyList<ZenneTraErrorType> OnlineOnly = OdErrors;
    }

    public static class ZenneTraWarningGroups
    {
        public static readonly IReadOnlyList<ZenneTraWarningType> OdWarnings = new[]
        {
            ZenneTraWarningType.DeviceOdDoesNotExist,
            ZenneTraWarningType.DeviceOdNoReadAccess,
        };

        public static readonly IReadOnlyList<ZenneTraWarningType> OnlineOnly = OdWarnings;
    }
}
