using lanbenia.pnds.model.data.comm;

namespace lanbenia.pnds.module.oscilloscope.model
{/// <summary>
 /// Oscilloscope constants.
 /// </summary>
    public sealed class OscilloscopeConstants
    {
        /// <summary>
        /// The minimum interval value
        /// </summary>
        public const ushort MinInterval = 1;
        /// <summary>
        /// The maximum interval
        /// </summary>
        public const ushort MaxInterval = 65535;
        /// <summary>
        /// The default interval
        /// </summary>
        public const ushort DefaultInterval = 50;
        /// <summary>
        /// The minimum duration
        /// </summary>
        public const uint MinDuration = 1;
        /// <summary>
        /// The maximum duration (one day).
        /// </summary>
        public const uint MaxDuration = 24 * 60 * 60 * 1000;
        /// <summary>
        /// The default duration
        /// </summary>
        public const uint DefaultDuration = 60 * 1000;   // one minute
        /// <summary>
        /// The Active Step for Motion Test.
        /// </summary>
        public static readonly ODAddress MotionTestActiveStepODEntry = new ODAddress(0x2500, 0x20);
        /// <summary>
        /// Maximum step supported by Motion Test.
        /// </summary>
        public const uint MotionTestMaximumStepSupported = 32;



    }
}
