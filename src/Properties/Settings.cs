/*
 * Holds the user-scoped settings through ApplicationSettingsBase, each read and written by name
 * through the indexer. One shared, synchronized instance is reached through Default; other code
 * reads ServerUrl to build request URLs and TraderId for placed orders.
 */
using System.Configuration;

namespace M4.Properties
{
    /// <summary>The application's user settings; their defaults are in their DefaultSettingValue attributes.</summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized marks this same instance as synchronized and returns it, so the cast back
        /// to Settings holds and access to its values is locked.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>Saves every setting: Mono would write one still at its default as an empty value.</summary>
        public override void Save()
        {
            // Assigning each value to itself marks it as changed and no longer default, so
            // base.Save writes it out.
            foreach (SettingsPropertyValue value in PropertyValues)
                value.PropertyValue = value.PropertyValue;
            base.Save();
        }

        [UserScopedSetting]
        [DefaultSettingValue("EURUSD")]
        public string Symbol
        {
            get { return (string)this["Symbol"]; }
            set { this["Symbol"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int Interval
        {
            get { return (int)this["Interval"]; }
            set { this["Interval"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int Bars
        {
            get { return (int)this["Bars"]; }
            set { this["Bars"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Script
        {
            get { return (string)this["Script"]; }
            set { this["Script"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Periodicity
        {
            get { return (string)this["Periodicity"]; }
            set { this["Periodicity"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ScanSymbols
        {
            get { return (string)this["ScanSymbols"]; }
            set { this["ScanSymbols"] = value; }
        }

        /// <summary>
        /// Sent, escaped, as the trader field of each placed order.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("demo1")]
        public string TraderId
        {
            get { return (string)this["TraderId"]; }
            set { this["TraderId"] = value; }
        }

        /// <summary>
        /// Request paths are appended directly to this value, so it must end in a slash.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:8765/")]
        public string ServerUrl
        {
            get { return (string)this["ServerUrl"]; }
            set { this["ServerUrl"] = value; }
        }

        /// <summary>Whether the main window's Notifier announces orders.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Announce
        {
            get { return (bool)this["Announce"]; }
            set { this["Announce"] = value; }
        }
    }
}
