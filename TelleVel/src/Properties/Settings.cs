using System.Configuration;

namespace TelleVel.Properties
{
    /// <summary>
    /// The program's settings. PortableSettingsProvider keeps them in a file beside the executable.
    /// </summary>
    [SettingsProvider(typeof(PortableSettingsProvider))]
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Logging level name handed to the device library: off, trace, debug, info, warn or error.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("off")]
        public string NanoLibLogLevel => (string)this[nameof(NanoLibLogLevel)];

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastUsedCreateFromTemplateFolder
        {
            get => (string)this[nameof(LastUsedCreateFromTemplateFolder)];
            set => this[nameof(LastUsedCreateFromTemplateFolder)] = value;
        }
    }
}
