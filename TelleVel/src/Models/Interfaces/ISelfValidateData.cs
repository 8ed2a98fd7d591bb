namespace TelleVel.Models.Interfaces
{
    public interface ISelfValidateData
    {
        // manage inside the model self validation - also return the field into error string or empty
        string ValidateField(string fieldName);

        // validates all fields by sequence and on first invalid return the error string or null
        string Validate();
    }
}
