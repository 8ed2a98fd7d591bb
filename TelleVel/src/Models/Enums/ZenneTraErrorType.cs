namespace TelleVel.Models.Enums
{
    public enum ZenneTraErrorType
    {
        NotError, // indicate that the element don't have error
        InputValueError,  //must have - whatever the error is.
        ValidationConflict, //only for global validation
        DeviceOdInvalidValue, //warning type
        DeviceOdTypeMismatch, //warning type
        DeviceOdNoWriteAccess, //warning type
        DeviceOdUnsupportedAccess, //warning type

        // PDO validation errors
        PdoInvalidCobId, //error type
        PdoInvalidTransmissionType, //error type
        PdoMappedObjectsSizeExceedsMaximum, //error type
        PdoMappedObjectCountZero, //error type
        PdoMappedObjectCountExceedsMaximum //error type
    }

    public enum ZenneTraWarningType
    {
        NotWarning,
        DeviceOdDoesNotExist, 
        DeviceOdNoReadAccess,
    }
}
