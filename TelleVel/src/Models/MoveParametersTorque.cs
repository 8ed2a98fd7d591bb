/*
 * A torque move step: slope, nominal current, target and maximum torque, all kept as unparsed
 * strings.
 */
namespace TelleVel.Models
{
    public class MoveParametersTorque : MoveParameter
    {
        public MoveParametersTorque()
        {
        }
        /// <summary>
        /// Every argument is a string, so passing the delays or torque values in the wrong order
        /// still compiles but assigns the wrong fields.
        /// </summary>
        public MoveParametersTorque(bool actv, string start, string stop, string pause, string torqueSlope, string nominal, string targetTorque, string maxTorque)
        {
            Active = actv;
            StartDelay = start;
            StopDelay = stop;
            Pause = pause;
            TorqueSlope = torqueSlope;
            NominalCurrent = nominal;
            TargetTorque = targetTorque;
            MaxTorque = maxTorque;

        }

        public string TorqueSlope { get; set; }
        public string NominalCurrent { get; set; }
        public string TargetTorque { get; set; }
        public string MaxTorque { get; set; }
    }
}
