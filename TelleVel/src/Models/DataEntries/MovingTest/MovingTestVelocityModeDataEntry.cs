using System.Xml.Serialization;

namespace TelleVel.Models.DataEntries.MovingTest
{
    /// <summary>
    /// A step of a velocity moving test: the motor turns at the velocity, reached with the
    /// acceleration, for the pause in milliseconds.
    /// </summary>
    [System.Serializable]
    public class MovingTestVelocityModeDataEntry : MovingTestDataEntry
    {
        /// <summary>The value of a velocity step is its velocity.</summary>
        public override int GetValueAsInt() => Velocity;

        public override void SetValueFromInt(int value) => Velocity = value;

        public override void SetValueFromString(string value) => Velocity = int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);

        public override Item Clone(Item item = null, bool newID = true)
        {
            return base.Clone(item ?? new MovingTestVelocityModeDataEntry(), newID);
        }
    }

    /// <summary>
    /// A step of a positioning moving test: the motor moves to the position (absolute or relative,
    /// as the test is set) with the velocity, acceleration and deceleration, then waits the pause.
    /// </summary>
    [System.Serializable]
    public class MovingTestPositioningModeDataEntry : MovingTestVelocityModeDataEntry
    {
        public override int GetValueAsInt() => Position;

        public override void SetValueFromInt(int value) => Position = value;

        public override void SetValueFromString(string value) => Position = int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);

        public override Item Clone(Item item = null, bool newID = true)
        {
            return base.Clone(item ?? new MovingTestPositioningModeDataEntry(), newID);
        }
    }

    /// <summary>
    /// A step of a torque moving test: the motor holds the target torque, limited by the maximum
    /// torque and reached with the torque slope, for the pause in milliseconds.
    /// </summary>
    [System.Serializable]
    public class MovingTestTorqueModeDataEntry : MovingTestDataEntry
    {
        private int targetTorque;
        private int maxTorque;
        private int torqueSlope;

        [XmlElement]
        public int TargetTorque
        {
            get => targetTorque;
            set
            {
                targetTorque = value;
                RaisePropertyChanged("TargetTorque");
            }
        }

        [XmlElement]
        public int MaxTorque
        {
            get => maxTorque;
            set
            {
                maxTorque = value;
                RaisePropertyChanged("MaxTorque");
            }
        }

        [XmlElement]
        public int TorqueSlope
        {
            get => torqueSlope;
            set
            {
                torqueSlope = value;
                RaisePropertyChanged("TorqueSlope");
            }
        }

        public override int GetValueAsInt() => TargetTorque;

        public override void SetValueFromInt(int value) => TargetTorque = value;

        public override void SetValueFromString(string value) => TargetTorque = int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);

        public override Item Clone(Item item = null, bool newID = true)
        {
            var clone = (MovingTestTorqueModeDataEntry)base.Clone(item ?? new MovingTestTorqueModeDataEntry(), newID);
            clone.TargetTorque = TargetTorque;
            clone.MaxTorque = MaxTorque;
            clone.TorqueSlope = TorqueSlope;
            return clone;
        }
    }
}
