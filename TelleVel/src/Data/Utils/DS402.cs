namespace TelleVel.Data.Utils
{
    /// <summary>
    /// DS402 State enumeration according to official DS402 specification Table 4.
    /// This represents the standardized power state control in CiA 402.
    /// </summary>
    public enum DS402State
    {
        /// <summary>Not Ready to Switch On - Initialization and configuration phase</summary>
        NotReadyToSwitchOn = 0,

        /// <summary>Switch On Disabled - Configuration state, only power supply allowed</summary>
        SwitchOnDisabled = 1,

        /// <summary>Ready to Switch On - Intermediate state before main power activation</summary>
        ReadyToSwitchOn = 2,

        /// <summary>Switched On - Main power is switched on, but not ready for operation</summary>
        SwitchenOn = 3,

        /// <summary>Operation Enabled - Drive function active, normal operation mode</summary>
        OperationEnabled = 4,

        /// <summary>Quick Stop Active - Emergency/quick stop function in progress</summary>
        QuickStopActive = 5,

        /// <summary>Fault Reaction Active - System reacting to a detected fault</summary>
        FaultReactionActive = 6,

        /// <summary>Fault - System in fault state, requires fault reset</summary>
        Fault = 7,

        /// <summary>Unknown or invalid state</summary>
        Unknown = 8
    }

    // DS402 standard command codes for power state control
    // These commands control the motor's power state and operation
    public enum DS402Command : ushort
    {
        /// <summary>
        /// Shutdown - Transition to Ready to Switch On (0x0006)
        /// Used to prepare the motor for operation by switching to intermediate state.
        /// </summary>
        Shutdown = 0x0006,

        /// <summary>
        /// Switch On - Transition from Ready to Switch On → Switched On (0x0007)  
        /// Used to enable power and prepare for operation.
        /// </summary>
        SwitchOn = 0x0007,

        /// <summary>
        /// Disable Voltage - Transition to Switch On Disabled (0x0004)
        /// Used to disable power supply in a controlled manner.
        /// </summary>
        DisableVoltage = 0x0004,

        /// <summary>
        /// Quick Stop - Emergency stop sequence (0x0002)
        /// Used for emergency stopping of the motor.
        /// </summary>
        QuickStop = 0x0002,

        /// <summary>
        /// Disable Operation - Transition from Operation Enabled → Switched On (0x0007)
        /// Used to disable operation while keeping power on for maintenance/positioning.
        /// </summary>
        DisableOperation = 0x0007,

        /// <summary>
        /// Enable Operation - Transition from Switched On → Operation Enabled (0x000F)
        /// Used to enable operation when power is already on.
        /// This is the standard command for full operation capability.
        /// </summary>
        EnableOperation = 0x000F
    }

    // Operation modes as defined in DS402 standard (10.6 Modes of operation)
    // plus the manufacturer-specific modes with negative values
    public enum DS402Mode : sbyte
    {
        /// <summary>No change/assigned</summary>
        NoChangeNoAssigned = 0,
        
        /// <summary>Profile position Mode</summary>
        ProfilePosition = 1,

        /// <summary>Velocity Mode</summary>
        VelocityMode = 2,

        /// <summary>Profile velocity Mode</summary>
        ProfileVelocity = 3,
        
        /// <summary>Profile torque Mode</summary>
        ProfileTorque = 4,
        
        /// <summary>Reserved</summary>
        Reserved = 5,
        
        /// <summary>Homing Mode</summary>
        Homing = 6,
        
        /// <summary>Interpolated position Mode</summary>
        InterpolatedPosition = 7,
        
        /// <summary>Cyclic synchronous position Mode</summary>
        CyclicSynchronousPosition = 8,
        
        /// <summary>Cyclic synchronous velocity Mode</summary>
        CyclicSynchronousVelocity = 9,
        
        /// <summary>Cyclic synchronous torque Mode</summary>
        CyclicSynchronousTorque = 10,
        
        /// <summary>Manufacturer-specific mode: Clock/Direction input (-1)</summary>
        ClockDirection = -1,

        /// <summary>Manufacturer-specific mode: AutoSetup (-2)</summary>
        AutoSetup = -2
    }
}
