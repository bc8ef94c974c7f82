using System.Configuration;

namespace CPTools.Pools.Properties
{
    /// <summary>
    /// The compiled-in settings: the defaults the system settings fall back to when the
    /// configuration file in the app-data folder lacks a setting.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings _default = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return _default; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("True")]
        public bool IsTempCleanupEnabled
        {
            get { return (bool)this["IsTempCleanupEnabled"]; }
        }
    }
}
