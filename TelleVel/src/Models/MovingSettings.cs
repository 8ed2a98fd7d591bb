/*
 * String run settings for a move sequence. These defaults are what GetMovingSettings returns when
 * the list holds none.
 */
namespace TelleVel.Models
{
    public class MovingSettings : IEntry
    {
        public MovingSettings()
        {
            Name = "NoName";
            Mode = "Position";
            NumberOfTimes = "0";
            JogVelocity = "0";
        }

        public string Name { get; set; }

        public string Mode { get; set; }

        public string NumberOfTimes { get; set; }

        public string JogVelocity { get; set; }
    }
}
