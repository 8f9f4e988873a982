/*
 * Exposes the application settings through one shared, synchronized instance; the read-only,
 * application-scoped connection string is the only setting declared here.
 */
namespace SynoTia.Properties
{
    internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access to it from several threads is serialized.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        // The SQL Server the form reads and writes; App.config sets it, this default matches it.
        [System.Configuration.ApplicationScopedSetting()]
        [System.Configuration.SpecialSetting(System.Configuration.SpecialSetting.ConnectionString)]
        [System.Configuration.DefaultSettingValue("Data Source=127.0.0.1,14333;Initial Catalog=NorvivexCo;User ID=synotia;Password=synotia")]
        public string NorvivexCoConnectionString
        {
            // Reads the value from the application configuration and falls back to the
            // DefaultSettingValue when the configuration gives none.
            get { return ((string)(this["NorvivexCoConnectionString"])); }
        }
    }
}
