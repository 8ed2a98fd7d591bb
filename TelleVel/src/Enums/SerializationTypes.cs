/*
 * Names two serialization formats; XML is 0 and JSON is 1 by declaration order.
 */
namespace TelleVel.Enums
{
    public enum SerializationTypes
    {
        XML,
        JSON
    }
}
