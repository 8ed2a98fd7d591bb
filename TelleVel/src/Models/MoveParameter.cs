/*
 * Shared base for position, velocity and torque move steps. XmlInclude lets XmlSerializer write
 * these subclasses through the base type. Start is a public field that starts as true.
 */
using System.Xml.Serialization;

namespace TelleVel.Models
{
    [XmlInclude(typeof(MoveParametersVelocity))]
    [XmlInclude(typeof(MoveParametersPosition))]
    [XmlInclude(typeof(MoveParametersTorque))]
    public abstract class MoveParameter : IMoveParameter, IEntry
    {
        public bool Active { get; set; }
        public string StartDelay { get; set; }
        public string StopDelay { get; set; }
        public string Pause { get; set; }
        public string Status { get; set; }

        public bool Start = true;
    }
}
