/*
 * A velocity move step: velocity and acceleration added to the shared delay fields, stored as
 * strings.
 */
namespace TelleVel.Models
{
    public class MoveParametersVelocity : MoveParameter
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor, and it leaves every string null.
        /// </summary>
        public MoveParametersVelocity()
        {
        }

        public MoveParametersVelocity(bool actv, string vel, string start, string stop, string pause, string acceleration)
        {
            Active = actv;
            Velocity = vel;
            StartDelay = start;
            StopDelay = stop;
            Pause = pause;
            Acceleration = acceleration;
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
