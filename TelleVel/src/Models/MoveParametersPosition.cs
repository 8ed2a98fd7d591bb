/*
 * A position move step: target position, velocity and acceleration added to the shared delay
 * fields, all kept as unparsed strings.
 */
namespace TelleVel.Models
{
    public class MoveParametersPosition : MoveParameter
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor when ListOfIEntry rebuilds entries.
        /// </summary>
        public MoveParametersPosition()
        {
        }

        /// <summary>
        /// Start is not set here, so it keeps its default of true.
        /// </summary>
        public MoveParametersPosition(bool actv, string pos, string vel, string start, string stop, string pause, string acceleration)
        {
            Active = actv;
            Position = pos;
            Velocity = vel;
            StartDelay = start;
            StopDelay = stop;
            Pause = pause;
            Acceleration = acceleration;
        }

        public string Position
        {
            get;
            set;
        }

        public string Velocity
        {
            get;
            set;
        }

        public string Acceleration
        {
            get;
            set;
        }
    }
}
