using TelleVel.Models.DataEntries.Interfaces;
using lanbenia.pnds.model.enums;
using System.ComponentModel;

namespace TelleVel.Data;

/// <summary>
/// Service to read and write a single <see cref="IOscilloscope"/>, that is currently "active".
/// </summary>
public interface IOscilloscopeService : INotifyPropertyChanged {
    /// <summary>
    /// Easier API to check if the oscilloscope service is connected, running, started or not.
    /// </summary>
    OscilloscopeServiceState OscilloscopeState { get; }
    /// <summary>
    /// The currently selected and active <see cref="IOscilloscope"/>.
    /// </summary>
    /// <remarks>
    /// This is <see langword="null"/> if the <see cref="IOscilloscopeSource"/> of an activated <see cref="IOscilloscope"/> is not configured.
    /// </remarks>
    IOscilloscope ActiveOscilloscope { get; }

    /// <summary>
    /// Activates and sets a new <see cref="IOscilloscope"/> as the <see cref="ActiveOscilloscope"/>.
    /// </summary>
    /// <param name="oscilloscope">The new <see cref="IOscilloscope"/> to make active.</param>
    void ActivateOscilloscope(IOscilloscope oscilloscope);

    /// <summary>
    /// Deactivates any active <see cref="IOscilloscope"/> and sets all values to an indefinite state.
    /// </summary>
    void DeactivateOscilloscope();
}
