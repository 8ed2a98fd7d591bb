namespace TelleVel.Data;

public interface INanolibTranslationService {
    /// <summary>
    /// Translates error codes that are defined in kSdkString_SdkError137 - kSdkString_SdkError429.
    /// </summary>
    /// <param name="exceptionErrorCode">Error code of the LanbeniaNanolibException.</param>
    /// <returns>Error message in english.</returns>
    string TranslateErrorCode(uint exceptionErrorCode);

    /// <summary>
    /// Add's more specific and user friendly errormessage to the webservice message.
    /// </summary>
    /// <param name="exceptionMessage">Actual nanolib exceptionMessage of thrown exception.</param>
    /// <param name="errorLocation">Will be added if given.</param>
    /// <returns>Improved message if there could be any improvement.</returns>
    string ImproveNanolibErrorMessage(string exceptionMessage, string errorLocation = "");
}
