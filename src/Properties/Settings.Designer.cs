//------------------------------------------------------------------------------
// The mod's user settings, as Settings.settings lists them; App.config holds the same defaults.
//------------------------------------------------------------------------------

namespace Stardrive_RalreVex.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OptionMapChanges
        {
            get => (bool)this["OptionMapChanges"];
            set => this["OptionMapChanges"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OptionNotificationMod
        {
            get => (bool)this["OptionNotificationMod"];
            set => this["OptionNotificationMod"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OptionNotificationModPause
        {
            get => (bool)this["OptionNotificationModPause"];
            set => this["OptionNotificationModPause"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OptionStartingRichness
        {
            get => (bool)this["OptionStartingRichness"];
            set => this["OptionStartingRichness"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ModSupport
        {
            get => (bool)this["ModSupport"];
            set => this["ModSupport"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public float OptionBiggerUniverse
        {
            get => (float)this["OptionBiggerUniverse"];
            set => this["OptionBiggerUniverse"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public float minimumWarpRange
        {
            get => (float)this["minimumWarpRange"];
            set => this["minimumWarpRange"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int ShipYardExploit
        {
            get => (int)this["ShipYardExploit"];
            set => this["ShipYardExploit"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public decimal OptionIncreaseShipMaintenance
        {
            get => (decimal)this["OptionIncreaseShipMaintenance"];
            set => this["OptionIncreaseShipMaintenance"] = value;
        }
    }
}
