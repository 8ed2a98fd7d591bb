namespace TelleVel.Models
{
    /// <summary>
    /// An entry of a module's parameter list (ListOfIEntry writes each with its type name).
    /// </summary>
    public interface IEntry
    {
    }

    /// <summary>
    /// The settings of one step of a moving test.
    /// </summary>
    public interface IMoveParameter
    {
        bool Active { get; set; }
        string StartDelay { get; set; }
        string StopDelay { get; set; }
        string Pause { get; set; }
        string Status { get; set; }
    }

    /// <summary>
    /// A named piece of information about a device or system (the information tab).
    /// </summary>
    public class Info<TKey, TValue>
    {
        public Info()
        {
        }

        public Info(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        [System.Xml.Serialization.XmlAttribute]
        public TKey Key { get; set; }

        [System.Xml.Serialization.XmlText]
        public TValue Value { get; set; }
    }
}
